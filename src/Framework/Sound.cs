using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace BRABEDOR.Framework
{
	/// <summary>
	/// Singleton audio front end. Init must run before OpenSoundLibrary, Update or any play call.
	/// Libraries get numeric ids and cues get ids that are unique across all libraries.
	/// </summary>
	public class Sound
	{
		private static Sound mInstance;
		private bool mInit = false;

		private bool mEnableAudio = true;

		// Cue Playback
		private uint mCueID = 0;
		private uint mSoundLibraryID = 0;

		private Dictionary<string, uint> mSoundLibraryNames;
		private Dictionary<uint, SoundLibrary> mSoundLibrary;

		private AudioListener mListener;
		private AudioEmitter mEmitter;

		public static Sound Instance
		{
			get
			{
				if (mInstance == null) mInstance = new Sound();
				return mInstance;
			}
		}

		public Vector3 ListenerPosition { get { return this.mListener.Position; } }

		/// <summary>
		/// Only gates new cues; cues already playing keep playing when this is turned off.
		/// </summary>
		public bool EnableAudio
		{
            get { return this.mEnableAudio; }
			set { this.mEnableAudio = value; }
		}


		private Sound()
		{
		}

		//================================
		// Sound System Initialization
		//================================
		public void Init()
		{
			if (!this.mInit)
			{
				// Sound Dictionary Hookup
				this.mSoundLibrary = new Dictionary<uint, SoundLibrary>();
				this.mSoundLibraryNames = new Dictionary<string, uint>();

				// Init Listener
				this.mListener = new AudioListener();
				this.mListener.Position = Vector3.Zero;
				this.mListener.Up = Vector3.Down;
				this.mListener.Velocity = Vector3.Zero;

				// Init Emitter
				this.mEmitter = new AudioEmitter();
				this.mEmitter.Position = Vector3.Zero;
				this.mEmitter.Forward = Vector3.Zero;
				this.mEmitter.Up = Vector3.Up;
				this.mEmitter.Velocity = Vector3.Zero;

				//Audio was Initialized Successfully
				this.mInit = true;
			}
		}

		//Opens Engine, Wave Bank, and Sound Bank
		public uint OpenSoundLibrary(string name, string xactProject, string waveBank, string soundBank)
		{
			// sound library has not already been opened
			if (!this.mSoundLibraryNames.ContainsKey(name))
			{
				// create new sound library
				SoundLibrary tmpLib = new SoundLibrary();
				tmpLib.mName = name;
				tmpLib.mPlayingClips = new Dictionary<uint, Cue>();
				tmpLib.mAudioEngine = new AudioEngine(xactProject);
				tmpLib.mSoundBank = new SoundBank(tmpLib.mAudioEngine, soundBank);
				// This overload streams the wave bank, starting at offset 0 with a packet size of
				// 8.
				tmpLib.mWaveBank = new WaveBank(tmpLib.mAudioEngine, waveBank, 0, 8);

				// add sound library name to sound library names dictionary
				this.mSoundLibraryNames.Add(name, this.mSoundLibraryID);

				// add sound library to sound library dictionary
				this.mSoundLibrary.Add(this.mSoundLibraryID, tmpLib);

				// increment sound library id
				return this.mSoundLibraryID++;
			}
			else
			{
				// do not add to sound dictionaries, already has been added
				return this.mSoundLibraryNames[name];
			}
		}

		//================================
		// Main Sound Update step
		//================================
		public void Update()
		{
			// update listener position
			Vector2 listenerPos = Camera.Instance.Position;
			// The listener sits 100 units above the 2D camera point while emitters sit at z 0. So
			// a cue placed exactly at the camera point is still 100 units away.
			this.mListener.Position = new Vector3(listenerPos.X, listenerPos.Y, 100);

			// Release Finished Cues
			List<uint> removeList = new List<uint>();

			// go through all sound libraries in dictionary
			foreach (SoundLibrary s in this.mSoundLibrary.Values)
			{
				// mark each finished cue for removal
				foreach (KeyValuePair<uint, Cue> i in s.mPlayingClips)
				{
					if (i.Value.IsStopped)
						removeList.Add(i.Key);
				}

				// maintail the removing through the list checking
				while (removeList.Count > 0)
				{
					// Removal happens after the scan because changing a dictionary while
					// enumerating it throws.
					s.mPlayingClips.Remove(removeList[0]);
					removeList.RemoveAt(0);
				}
			}

			// Update each audio engine
			foreach (SoundLibrary s in this.mSoundLibrary.Values)
			{
				// Each engine must be updated every frame for its cues to advance and for
				// IsStopped to become true.
				s.mAudioEngine.Update();
			}
		}

		//================================
		// Play Cue
		//================================
		public uint PlayCue(uint sndLibrary, string cue)
		{
			// if audio is enabled, play sound
			if (this.mEnableAudio && this.mSoundLibrary.ContainsKey(sndLibrary))
			{
				Cue tmpCue = this.mSoundLibrary[sndLibrary].mSoundBank.GetCue(cue);
				if (tmpCue != null)
				{
					tmpCue.Play();
					// Pre-incrementing makes the first id 1, so 0 always means nothing played:
					// audio is off, the library is unknown, or the bank has no such cue.
					this.mCueID++;
					this.mSoundLibrary[sndLibrary].mPlayingClips.Add(this.mCueID, tmpCue);
					return this.mCueID;
				}
				tmpCue = null;
			}
			return 0;
		}

		//================================
		// Play Positional Audio Cue
		//================================
		private uint PlayPositionalAudioCue(uint sndLibrary, string cue, Vector2 position)
		{
			// if audio is enabled, pay sound
			if (this.mEnableAudio && this.mSoundLibrary.ContainsKey(sndLibrary))
			{
				Cue tmpCue = this.mSoundLibrary[sndLibrary].mSoundBank.GetCue(cue);
				if (tmpCue != null)
				{
					// One emitter is shared by every call. Apply3D reads its position at the
					// moment of the call, so overwriting it later does not move earlier cues.
					this.mEmitter.Position = new Vector3(position.X, position.Y, 0);
					tmpCue.Apply3D(this.mListener, this.mEmitter);
					tmpCue.Play();
					this.mCueID++;
					this.mSoundLibrary[sndLibrary].mPlayingClips.Add(this.mCueID, tmpCue);
					return this.mCueID;
				}
				tmpCue = null;
			}
			return 0;
		}

		//================================
		// Play Positional Audio Cue
		//================================
		private uint PlayPositionalAudioCue(uint sndLibrary, string cue, Vector3 position)
		{
			// if audio is enabled, play sound
			if (this.mEnableAudio && this.mSoundLibrary.ContainsKey(sndLibrary))
			{
				Cue tmpCue = this.mSoundLibrary[sndLibrary].mSoundBank.GetCue(cue);
				if (tmpCue != null)
				{
					this.mEmitter.Position = position;
					tmpCue.Apply3D(this.mListener, this.mEmitter);
					tmpCue.Play();
					this.mCueID++;
					this.mSoundLibrary[sndLibrary].mPlayingClips.Add(this.mCueID, tmpCue);
					return this.mCueID;
				}
				tmpCue = null;
			}
			return 0;
		}

		//================================
		// Play Cue
		//================================
		public uint PlayCue(string sndLibrary, string cue)
		{
			// if audio is enabled, play sound
			if (this.mSoundLibraryNames.ContainsKey(sndLibrary))
			{
				return PlayCue(this.mSoundLibraryNames[sndLibrary], cue);
			}
			return 0;
		}

		//================================
		// Play Positional Cue
		//================================
		public uint PlayPositionalCue(string sndLibrary, string cue, Vector2 position)
		{
			// if audio is enabled, pay sound
			if (this.mSoundLibraryNames.ContainsKey(sndLibrary))
			{
				return PlayPositionalAudioCue(this.mSoundLibraryNames[sndLibrary], cue, position);
			}
			return 0;
		}

		//================================
		// Play Positional Cue
		//================================
		public uint PlayPositionalCue(string sndLibrary, string cue, Vector3 position)
		{
			// if audio is enabled, play sound
			if (this.mSoundLibraryNames.ContainsKey(sndLibrary))
			{
				return PlayPositionalAudioCue(this.mSoundLibraryNames[sndLibrary], cue, position);
			}
			return 0;
		}

		//================================
		// Update Positional Cue
		//================================
		public void UpdateCuePosition(uint id, Vector2 position)
		{
			// loop through all sound libraries
			foreach (SoundLibrary s in this.mSoundLibrary.Values)
			{
				// find cue through id
				foreach (KeyValuePair<uint, Cue> i in s.mPlayingClips)
				{
					// if cue was found, update its position
					if (i.Key == id)
					{
						// Scans every library. An id that is unknown, or was already released by
						// Update, does nothing.
						this.mEmitter.Position = new Vector3(position.X, position.Y, 0);
						i.Value.Apply3D(this.mListener, this.mEmitter);
						return;
					}
				}
			}
		}

		//================================
		// Update Positional Cue
		//================================
		public void UpdateCuePosition(uint id, Vector3 position)
		{
			// loop through all sound libraries
			foreach (SoundLibrary s in this.mSoundLibrary.Values)
			{
				// find cue through id
				foreach (KeyValuePair<uint, Cue> i in s.mPlayingClips)
				{
					// if cue was found, update its position
					if (i.Key == id)
					{
						this.mEmitter.Position = position;
						i.Value.Apply3D(this.mListener, this.mEmitter);
						return;
					}
				}
			}
		}

		//================================
		// Stop Cue
		//================================
		public void StopCue(uint id, AudioStopOptions options)
		{
			// loop through all sound libraries
			foreach (SoundLibrary s in this.mSoundLibrary.Values)
			{
				// find cue through id
				foreach (KeyValuePair<uint, Cue> i in s.mPlayingClips)
				{
					// Stopping does not remove the cue; Update releases it once IsStopped is true.
					if (i.Key == id)
						i.Value.Stop(options);
				}
			}
		}

		//================================
		// Stop All Cues With Name
		//================================
		public void StopAllCueWithName(string name, AudioStopOptions options)
		{
			// loop through all sound libraries
			foreach (SoundLibrary s in this.mSoundLibrary.Values)
			{
				// loop through all cues in sound library
				foreach (Cue c in s.mPlayingClips.Values)
				{
					// if cue is playing and has desired name, stop the cue
					if (c.IsPlaying && c.Name == name)
						c.Stop(options);
				}
			}
		}

		//================================
		// Stop All Sounds
		//================================
		public void StopAll(AudioStopOptions options)
		{
			// loop through all sound libraries
			foreach (SoundLibrary s in this.mSoundLibrary.Values)
			{
				foreach (Cue c in s.mPlayingClips.Values)
				{
					if (c.IsPlaying)
						c.Stop(options);
				}
			}
		}

		public void PauseAll()
		{
			foreach (SoundLibrary s in this.mSoundLibrary.Values)
			{
				foreach (Cue c in s.mPlayingClips.Values)
				{
					// Paused cues are not stopped, so they stay tracked and keep their ids.
					if (c.IsPlaying)
						c.Pause();
				}
			}
		}

		public AudioCategory GetCategory(string bankname, string CategoryName)
		{
			SoundLibrary lib = new SoundLibrary();
			// loop through all sound libraries
			foreach (SoundLibrary s in this.mSoundLibrary.Values)
			{
				// If several libraries share the name, the last one in enumeration order wins.
				if (s.mName == bankname)
					lib = s;
			}
			return lib.mAudioEngine.GetCategory(CategoryName);
		}

		public void Unload()
		{
			this.StopAll(AudioStopOptions.Immediate);
			// Keys are read as 0 to Count-1, which matches the ids handed out by OpenSoundLibrary.
			for (uint i = 0; i < this.mSoundLibrary.Count; i++)
			{
				this.mSoundLibrary[i].mSoundBank.Dispose();
				this.mSoundLibrary[i].mWaveBank.Dispose();
				this.mSoundLibrary[i].mAudioEngine.Dispose();
			}
			this.mSoundLibrary.Clear();
			// Names and ids start again, so a library opened again gets a new, live id.
			this.mSoundLibraryNames.Clear();
			this.mSoundLibraryID = 0;
		}

		private class SoundLibrary
		{
			public string mName;
			public AudioEngine mAudioEngine;
			public WaveBank mWaveBank;
			public SoundBank mSoundBank;
			public Dictionary<uint, Cue> mPlayingClips = new Dictionary<uint, Cue>();
		}
	}
}
