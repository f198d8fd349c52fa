// Stand-in for LWF's player core (namespace LWF): a loaded movie's stage size and its root movie,
// which runs a fixed short timeline instead of the real movie data. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace LWF
{
	// Signature of a movie event handler (SetEventHandler).
	public delegate void EventHandler(Movie movie, Button button);

	// Passed to event handlers; movie events of the stand-in come from no button.
	public class Button
	{
	}

	public class LWF
	{
		// Nominal stage size of every movie: the game's 720x480 layout (the placeholders hold no size).
		public float width = 720.0f;
		public float height = 480.0f;
		public Movie rootMovie;

		internal LWF(System.Action<string, Movie> raise)
		{
			rootMovie = new Movie(raise);
		}
	}

	// The root movie's timeline at 30 frames a second: frames 0..59 are the appeal (2 s); frame 59
	// stops and raises "appeal_end"; frames 60..89 (label "loop") play and repeat from frame 60.
	public class Movie
	{
		internal const int AppealFrames = 60;
		internal const int LoopFrames = 30;
		const float FrameTime = 1.0f / 30.0f;
		static readonly Dictionary<string, int> s_Labels = new Dictionary<string, int> { { "loop", AppealFrames } };

		public float alpha = 1.0f;

		internal int currentFrame;
		internal bool playing = true;
		float m_fElapsed;
		readonly System.Action<string, Movie> m_Raise;

		internal Movie(System.Action<string, Movie> raise)
		{
			m_Raise = raise;
		}

		public void GotoAndPlay(int frame)
		{
			playing = true;
			Enter(frame);
		}

		// Jumps to the label's frame; the "loop" frame itself resumes playing.
		public void GotoLabel(string label)
		{
			int frame;
			if (s_Labels.TryGetValue(label, out frame)) Enter(frame);
			else Debug.LogWarning("LWF: no label " + label);
		}

		// Steps one frame forward and stops there.
		public void NextFrame()
		{
			Enter(currentFrame + 1);
			playing = false;
		}

		// Runs the timeline for dt seconds of auto update.
		internal void Advance(float dt)
		{
			if (!playing) { m_fElapsed = 0; return; }
			m_fElapsed += dt;
			while (playing && m_fElapsed + 1e-4f >= FrameTime)
			{
				m_fElapsed -= FrameTime;
				Enter(currentFrame + 1);
			}
		}

		// Moves to a frame and runs that frame's action.
		void Enter(int frame)
		{
			if (frame >= AppealFrames + LoopFrames) frame = AppealFrames;
			currentFrame = frame < 0 ? 0 : frame;
			if (currentFrame == AppealFrames - 1)
			{
				playing = false;
				m_Raise("appeal_end", this);
			}
			else if (currentFrame == AppealFrames)
			{
				playing = true;
			}
		}
	}
}
