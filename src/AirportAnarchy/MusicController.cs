/*
 * Plays background music from five songs loaded in Init. Outside gameplay it plays the title song
 * at index 0; during play, pause and game over it plays the songs from index 1 on in turn. Update
 * polls every 31st call and starts a new song only once the player has stopped. PlayLevel, Next
 * and Title therefore just stop playback and let Update pick the next song.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using CyviLix;
using Microsoft.Xna.Framework.Media;

namespace AirportAnarchy
{
	/// <summary>
	/// Klasse fuer die Hintergrundmusik!
	/// </summary>
	static internal class MusicController
	{
		static List<Song> songs;
		static int ptr, cnt;

		/// <summary>
		/// Initiieren!
		/// </summary>
		/// <param name="theContent">Der Content fuer die Annahme der Daten</param>
		static public void Init(ContentManager theContent)
		{
			String[] ids = new String[] { "music/_Disco con Tutti", "music/Motivator", "music/Super Friendly", "music/Wallpaper", "music/XX_Chipper Doodle v2" };

			songs = new List<Song>();
			foreach (String id in ids)
			{
				Song sound = theContent.Load<Song>(id);
				songs.Add(sound);
			}

			ptr = 0;
			cnt = 0;
		}

		static public void SetVolume(float theVol)
		{
			MediaPlayer.Volume = theVol * CyviLixG.MaxVolume;
		}

		/// <summary>
		/// Update increments ptr before playing, so PlayLevel(2) leads to songs[3].
		/// </summary>
		static public void PlayLevel(int thePtr)
		{
			ptr = thePtr;
			MediaPlayer.Stop();
		}

		static public void Next()
		{
			MediaPlayer.Stop();
		}

		static public void Title()
		{
			// Set to -1 so the first song played on returning to play is index 0.
			ptr = -1;
			MediaPlayer.Stop();
		}

		static public void Update()
		{
			cnt++;
			if (cnt > 30)
			{
				cnt = 0;
				if (Game1.State == GameState.ChooseAirport) { return; }
				else if (Game1.State == GameState.Playing || Game1.State == GameState.GameOver || Game1.State == GameState.Paused)
				{
					if (MediaPlayer.State == MediaState.Stopped)
					{
						ptr++;
						if (ptr >= songs.Count()) { ptr = 1; }	//erstes Lied ignorieren!!
						MediaPlayer.Play(songs[ptr]);
					}
				}
				else
				{
					if (MediaPlayer.State == MediaState.Stopped)
					{
						MediaPlayer.Play(songs[0]);		//Titelsong!
					}
				}
			}
		}
	}

}
