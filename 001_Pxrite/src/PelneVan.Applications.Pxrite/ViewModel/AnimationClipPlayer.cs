/*
 * Plays an animation clip view model by adding up real elapsed time and matching it against the
 * frame durations to choose the texture to show. A DispatcherTimer asks for a tick every 15 ms,
 * measures the real gap with Environment.TickCount and passes it to Update. Update finds the frame
 * whose running total of durations covers the current time, and starts again from the beginning
 * once the time passes the last frame. Setting Clip rewinds playback, TogglePlay starts or stops
 * the timer, and Scaling is a zoom factor kept between 1 and 10.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using System.Windows.Media;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Core;

namespace PelneVan.Applications.Pxrite.ViewModel
{
	public class AnimationClipPlayer : ViewModelBase
	{
		/// <summary>
		/// Send is the highest dispatcher priority, so ticks are handled before other queued UI
		/// work.
		/// </summary>
		readonly DispatcherTimer timer;

		AnimationClip clip;
        int scaling;

		TimeSpan currentTime;
		int currentFrameIndex;
		ImageSource currentTexture;
		/// <summary>
		/// Null means no tick has been seen since playback was toggled; the next tick only records
		/// a baseline and does not advance playback.
		/// </summary>
		int? lastTickCount;

        //========================================================
        //  コンストラクタ。
        //--------------------------------------------------------
        public AnimationClipPlayer()
		{
			this.timer = new DispatcherTimer(System.Windows.Threading.DispatcherPriority.Send);
			// 15 ms is only the requested interval and the real spacing varies, so the elapsed
			// time is measured, not assumed.
			this.timer.Interval = TimeSpan.FromMilliseconds(15);
			this.timer.Tick +=
				(sender, e) =>
				{
					var tickCount = Environment.TickCount;
					if (this.lastTickCount != null)
					{
						// The real gap between ticks: ticks at 1000 and 1017 move playback forward
						// 17 ms.
						var elapsed = TimeSpan.FromMilliseconds(tickCount - this.lastTickCount.Value);
						this.Update(elapsed);
					}
					this.lastTickCount = tickCount;
				};

            this.scaling = 1;
		}

		//========================================================
		//  表示対象とするアニメーションクリップを取得、設定する。
		//--------------------------------------------------------
		public AnimationClip Clip
		{
			get { return this.clip; }
			set
			{
				// Setting the same clip again does not rewind.
				if (value == this.clip)
				{
					return;
				}

				this.clip = value;
				this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Clip"));
				this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Background"));
                // Puts time and frame index back to zero and shows the new clip's first frame, or
                // nothing when the clip is cleared.
                this.Rewind();
			}
		}

		//--------------------------------------------------------
		//  拡大率を取得、設定する。
		//--------------------------------------------------------
		public int Scaling
		{
			get { return this.scaling; }
			set
			{
                // Out-of-range values are clamped, e.g. 0 becomes 1 and 25 becomes 10; if the
                // clamped value equals the current one, no notification is raised.
                var newValue = MathHelper.Clamp(value, 1, 10);
				if (newValue == this.scaling)
				{
					return;
				}

				this.scaling = newValue;
				this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Scaling"));
				this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("ScalingText"));
			}
		}

		//--------------------------------------------------------
		//  表示する拡大率を表現する文字列を取得する。
		//--------------------------------------------------------
		public string ScalingText
		{
			// Scaling 3 gives "x 3".
			get { return "x " + this.scaling; }
		}

		//========================================================
		//  クリップの背景色を取得する。
		//--------------------------------------------------------
		public Brush Background
		{
			get
			{
				if (this.clip == null)
				{
					return null;
				}

				return this.clip.Background;
			}
		}

		//--------------------------------------------------------
		//  現在表示対象であるフレームのテクスチャを取得、設定する。
		//--------------------------------------------------------
		public ImageSource CurrentTexture
		{
			get { return this.currentTexture; }
			private set
			{
				if (value == this.currentTexture)
				{
					return;
				}
				this.currentTexture = value;
				this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("CurrentTexture"));
			}
		}

		//--------------------------------------------------------
		//  状態文字列を取得する。
		//--------------------------------------------------------
		public string StatusText
		{
			get
			{
				const string
					playImage = "4",
					pauseImage = ";";

				// Depends only on the timer state: the pause constant while the timer is stopped,
				// the play constant while it runs.
				if (!this.timer.IsEnabled)
				{
					return pauseImage;
				}

				return playImage;
			}
		}

		//--------------------------------------------------------
		//  再生／停止を切り替える。
		//--------------------------------------------------------
		public void TogglePlay()
		{
			// Clearing the baseline keeps the first tick after resuming from counting the paused
			// time.
			this.lastTickCount = null;
			this.timer.IsEnabled = !this.timer.IsEnabled;
			this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("StatusText"));
		}

		//--------------------------------------------------------
		//  再生位置を最初に戻す。
		//--------------------------------------------------------
		public void Rewind()
		{
			this.currentTime = TimeSpan.Zero;
			this.currentFrameIndex = 0;
			this.CurrentTexture = this.FindCurrentTexture();
		}

		//--------------------------------------------------------
		//  再生位置を更新する。
		//--------------------------------------------------------
		public void Update(TimeSpan elapsed)
		{
			this.currentTime += elapsed;
			// With frames of 100, 200 and 100 ms, 250 ms gives index 1 (totals 100, 300), and 450
			// ms matches no frame, so the result is -1.
			var frameIndex = this.FindCurrentFrameIndex();
            if (frameIndex < 0)
            {
                // The overshoot is dropped, not carried: in that example playback starts again
                // exactly at frame 0. A null clip also lands here.
                this.currentTime = TimeSpan.Zero;
                frameIndex = 0;
            }
			this.currentFrameIndex = frameIndex;
			this.CurrentTexture = this.FindCurrentTexture();
		}

		//--------------------------------------------------------
		//  再生位置が含まれるフレームインデックスを取得する。
		//  現在の再生位置がフレームの範囲外である場合、負の値が返される。
		//--------------------------------------------------------
		int FindCurrentFrameIndex()
		{
            if (this.clip == null)
            {
                return -1;
            }

			var time = TimeSpan.Zero;
			// The test is <=, so a time exactly on a boundary belongs to the earlier frame; a clip
			// with no frames returns -1.
			for (var i = 0; i < this.clip.Frames.Count; i++)
			{
				time += this.clip.Frames[i].Source.Duration;
				if (this.currentTime <= time)
				{
					return i;
				}
			}
			return -1;
		}

		//--------------------------------------------------------
		//  現在表示対象となっているテクスチャを取得する。
		//--------------------------------------------------------
		ImageSource FindCurrentTexture()
		{
			if (this.clip == null)
			{
				return null;
			}

			// Covers a clip with no frames, where index 0 is out of range.
			if (this.currentFrameIndex >= this.clip.Frames.Count)
			{
				return null;
			}

			var frameVM = this.clip.Frames[this.currentFrameIndex];
			if (frameVM == null)
			{
				return null;
			}
			return frameVM.Texture;
		}
	}
}
