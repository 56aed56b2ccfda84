/*
 * A persistent singleton that plays one-shot clips through a rotating pool of hidden AudioSources
 * and music through one dedicated song source. Awake keeps the first instance across scene loads
 * and builds the pool, and any later copy destroys itself. Clips come from the inspector-filled
 * m_sounds array, by index or by name lookup. The static wrappers all forward to Instance, so they
 * need Awake to have run first. The m_enabled flag silences new sound and song requests.
 */
using UnityEngine;

public class Audio : MonoBehaviour {

	public static Audio Instance;	// pointer to the singleton instance

	bool m_constructed = false;
	public AudioClip[] m_sounds;

	// sound players - pool players
	AudioSource[] m_soundPlayers = null;
	/// <summary>
	/// Round-robin cursor into m_soundPlayers; a 33rd sound started while the oldest is still
	/// playing reuses that player and cuts it off.
	/// </summary>
	int m_soundPlayerIndex;

	AudioSource m_songPlayer = null;

	public bool m_enabled = true;	// global mute switch

	/// <summary>
	/// Lookups read all 32 slots, so m_sounds needs at least that many entries; empty slots are
	/// allowed.
	/// </summary>
	readonly int MAX_SOUNDS = 32;	// hard-coded (feels silly) so that we get an error idnicated if we miss a sound clip
	readonly int MAX_PLAYERS = 32;

	void Awake () {
		if( Instance == null ) {
			// Only the first instance survives scene loads; the pool objects are made persistent
			// too in construct.
			DontDestroyOnLoad(this.gameObject);
			Instance = this;
			Instance.construct();
		} else if( Instance != this ) {
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// The m_constructed guard keeps a second call from building a second pool.
	/// </summary>
	void construct() {
		// don't double build
		if( m_constructed ) {
			return;
		}

		// create the pools
		m_soundPlayers = new AudioSource[MAX_PLAYERS];
		
		for( int i = 0; i < MAX_PLAYERS; i++ ) {
			GameObject pGO = new GameObject();
			DontDestroyOnLoad(pGO);
			pGO.hideFlags = HideFlags.HideInHierarchy;
			m_soundPlayers[i] = pGO.AddComponent<AudioSource>();
			m_soundPlayers[i].Stop();
		}
		
		// all index accesses well-initialized to zero
		m_soundPlayerIndex = 0;
		
		// create the song player
		GameObject sGO = new GameObject();
		DontDestroyOnLoad(sGO);
		sGO.hideFlags = HideFlags.HideInHierarchy;
		m_songPlayer = sGO.AddComponent<AudioSource>();
		m_songPlayer.Stop();

		// done constructing
		m_constructed = true;
	}


	/// <summary>
	/// Linear scan that returns the first slot whose clip name matches, or -1 when none does.
	/// </summary>
	int _getIndex( string _file, bool _throwError = false ) {
		for( int i = 0; i < MAX_SOUNDS; i++ ) {
			if( m_sounds[i] && m_sounds[i].name == _file ) {
				return i;
			}
		}
		
		return -1;
	}

	// yo im static dawg
	public static int getIndex( string _file, bool _throwError = false ) {
		return Instance._getIndex(_file, _throwError);
	}

	string _getName( int _soundIndex ) {
		return (m_sounds[_soundIndex] == null ? "(null)" : m_sounds[_soundIndex].name);
	}

	void _playSound( int _index, int _offset = 0, float _volume = 1.0f ) {
		if( !m_enabled ) {
			return;
		}

		int my_sp_index = m_soundPlayerIndex;

		int _realIndex = _index + _offset;
		// Checking _index < 0 on its own rejects a failed name lookup even when the offset would
		// make it valid, e.g. -1 + 3 = 2.
		if( _index < 0 || _realIndex < 0 || _realIndex >= MAX_SOUNDS || m_sounds[_realIndex] == null ) {
			return;
		}

		m_soundPlayers[my_sp_index].clip = m_sounds[_realIndex];
		m_soundPlayers[my_sp_index].volume = _volume;
		m_soundPlayers[my_sp_index].Play();

		// update player index
		m_soundPlayerIndex = (m_soundPlayerIndex + 1)%MAX_PLAYERS;
	}
	public static void playSound( int _index, int _offset = 0, float _volume = 1.0f ) {
		Instance._playSound(_index, _offset, _volume);
	}
	public static void playSound( string _sound, int _offset = 0, float _volume = 1.0f ) {
		Instance._playSound(getIndex(_sound, true), _offset, _volume);
	}

	public static void playSoundRandom( string _sound, int _random, float _volume = 1.0f ) {
		playSoundRandom(getIndex(_sound, true), _random, _volume);
	}
	public static void playSoundRandom( int _index, int _random, float _volume = 1.0f ) {
		// Random.Range with ints excludes the top, so _random 3 picks offset 0, 1 or 2 and plays
		// one of three neighbouring clips; zero or less gives offset 0.
		int _randIndex = ( _random <= 0 ? 0 : Random.Range(0, _random) );
		Instance._playSound(_index, _randIndex, _volume);
	}

	void _playSong( int _index, bool _loop = true, float _volume = 1.0f ) {
		// A negative index, as from a failed name lookup, is ignored.
		if( !m_enabled || _index < 0 ) {
			return;
		}

		// With a single song player, a new song replaces whatever song is playing.
		m_songPlayer.clip = m_sounds[_index];
		m_songPlayer.volume = _volume;
		m_songPlayer.loop = _loop;
		m_songPlayer.Play();
	}
	public static void playSong( int _index, bool _loop = true, float _volume = 1.0f ) {
		Instance._playSong(_index, _loop, _volume);
	}
	public static void playSong( string _sound, bool _loop = true, float _volume = 1.0f ) {
		Instance._playSong(getIndex(_sound, true), _loop, _volume);
	}

	void _stopSong() {
		m_songPlayer.Stop();
	}
	public static void stopSong() {
		Instance._stopSong();
	}
}
