/*
 * Preallocates a fixed number of tiles once and hands them out in order; live tiles stay packed in
 * the array below m_size. updateAll ticks each live tile, then collect swaps deactivated ones past
 * the end so their slots are reused.
 */
using UnityEngine;

public class CellPool : MonoBehaviour
{
  public GameObject cellPrefab;
  private Cell[] m_cellList;
  private int m_capacity;
  private int m_size;
  private int m_curId;
  private bool constructed = false;
  private int m_timer;

  public void construct (int _capacity)
  {
    // Later calls do nothing, so the pool is allocated only once.
    if (constructed)
      return;
    m_cellList = new Cell[_capacity];
    m_capacity = _capacity;
    m_size = 0;
    m_curId = 0;
    m_timer = 0;
    for (int i = 0; i < m_capacity; i++) {
      GameObject obj = GameObject.Instantiate (cellPrefab);
      obj.hideFlags = HideFlags.HideInHierarchy;
      m_cellList [i] = obj.GetComponent<Cell> ();
      m_cellList [i].construct ();
      m_cellList [i].m_active = false;
    }

    constructed = true;
    print (this.name + " has been constructed");
  }

  /// <summary>
  /// Only forgets the live count; hardClear also deactivates every tile.
  /// </summary>
  public void clear ()
  {
    m_size = 0;
    m_curId = 0;
  }

  public void hardClear ()
  {
    for (int i = 0; i < m_capacity; i++) {
      m_cellList [i].deactivate ();
    }
    m_size = 0;
    m_curId = 0;
  }
  
  public Cell create ()
  {
    // Takes the first slot past the live range; ids keep rising until a clear.
    Cell ret = m_cellList [m_size];
    ret.m_active = true;
    ret.m_id = m_curId;
    m_curId++;
    m_size++;
    return ret;
  }
  
  public Cell create (int _type, int _col, int _row, Board _board)
  {
    Cell ret = create ();
    ret.init (_board, _type, _col, _row);
    return ret;
  }

  public void Update ()
  {
  }

  public void updateAll ()
  {
    m_timer++;
    for (int i = 0; i < m_size; i++) {
      m_cellList [i]._update ();
    }
    collect ();
  }

  public void collect ()
  {
    for (int i = 0; i < m_size; i++) {
      Cell b = m_cellList [i];
      if (!b.m_active) {
        // Swaps the dead tile with the last live one and rechecks index i: with size 3 and tile 0
        // dead, tile 2 moves to 0 and size becomes 2.
        m_cellList [i] = m_cellList [m_size - 1];
        m_cellList [m_size - 1] = b;
        m_size--;
        i--;
      }
    }
  }
    
  /// <summary>
  /// The string calls go to MonoBehaviour's print, not to this overload.
  /// </summary>
  public void print ()
  {
    print ("Cell Pool:");
    for (int i = 0; i < m_size; i++) {
      print ("  [" + i + "], id " + m_cellList [i].m_id);
    }
    print ("-");
  }
}
