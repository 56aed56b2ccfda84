/*
 * Pairs a direction with a combo size; clear resets both to none and zero.
 */
using UnityEngine;

public struct AIMove{
  public Dir dir;
  public int comboSize;
  public void clear(){
    dir = Dir.None;
    comboSize = 0;
  }
}
