/*
 * Shows an image loaded by CachedImage that the user can zoom by pinching, pan by dragging and
 * toggle by double-tapping. Zoom changes Scale. Panning never moves the image; it moves the
 * AnchorX/AnchorY pivot, so the scaled image shows a different region. A pinch may go past the
 * zoom limits by 15% while running and springs back when it ends. StartScale and StartX/StartY
 * carry values from a gesture's Started event into its Running updates. Each re-measure resets
 * zoom, translation and pivot.
 */
using System;
using Xamarin.Forms;
using FFImageLoading.Forms;

namespace HappyMessenger.CustomControls
{
	public class ZoomableImage : CachedImage
	{
		#region constant
		private const double MIN_SCALE = 1.0;
		private const double MAX_SCALE = 4.0;
		/// <summary>
		/// During a pinch, the limits become 4.6 (4 × 1.15) and 0.85 (1 × 0.85).
		/// </summary>
		private const double OVERSHOOT = 0.15;
		#endregion

		#region private fields
		/// <summary>
		/// Scale when the current pinch began.
		/// </summary>
		private double StartScale;
		private double LastX, LastY;
		/// <summary>
		/// Pan start, in pixels, taken from the anchor.
		/// </summary>
		private double StartX, StartY;
		#endregion

		public ZoomableImage()
		{
			this.LoadingPlaceholder = "imageloading";
			this.ErrorPlaceholder = "imageerror";

			// Pinch gesture
			var pinchGesture = new PinchGestureRecognizer();
			pinchGesture.PinchUpdated += OnPinchUpdated;
			GestureRecognizers.Add(pinchGesture);

			// Pan gesture
			var panGesture = new PanGestureRecognizer();
			panGesture.PanUpdated += OnPanUpdated;
			GestureRecognizers.Add(panGesture);

			// Double tap to zoom
			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.NumberOfTapsRequired = 2;
			tapGestureRecognizer.Tapped += OnTapped;
			GestureRecognizers.Add(tapGestureRecognizer);

			// Init
			this.Scale = 1;
			this.TranslationX = this.TranslationY = 0;
			this.AnchorX = this.AnchorY = 0.5;
		}

		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			// Any layout pass returns the image to unzoomed and centred, so a new size never keeps
			// a stale pivot.
			this.Scale = 1;
			this.TranslationX = this.TranslationY = 0;
			this.AnchorX = this.AnchorY = 0.5;
			return base.OnMeasure(widthConstraint, heightConstraint);
		}	

		void OnTapped(object sender, EventArgs e)
		{
			// Double tap toggles: when zoomed in, it animates back to 1× and zero translation over
			// 250 ms. Otherwise it zooms to 4× around the centre.
			if (this.Scale > MIN_SCALE)
			{
				this.ScaleTo(MIN_SCALE, 250, Easing.CubicInOut);
				this.TranslateTo(0, 0, 250, Easing.CubicInOut);
			}
			else
			{
                
				this.AnchorX = this.AnchorY = 0.5;
				this.ScaleTo(MAX_SCALE, 250, Easing.CubicInOut);
			}
		}

		void OnPanUpdated(object sender, PanUpdatedEventArgs e)
		{
			switch (e.StatusType)
			{
				case GestureStatus.Started:	
					{
						// Calculate current start coordinates
						StartX = (1.0 - this.AnchorX) * this.Width;
						StartY = (1.0 - this.AnchorY) * this.Height;
						break;
					}
				case GestureStatus.Running:
					{
						// Dragging right by 50 from StartX 100 on width 200 gives anchor 1 −
						// 150/200 = 0.25. That pivot shows more of the left side, so the content
						// appears to follow the finger. Clamping keeps the pivot inside the image.
						this.AnchorX = Clamp(1.0 - (StartX + e.TotalX) / this.Width, 0.0, 1.0);
						this.AnchorY = Clamp(1.0 - (StartY + e.TotalY) / this.Height, 0.0, 1.0);
						break;
					}
			}
		}

		void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
		{
			switch (e.Status)
			{
				case GestureStatus.Started:
					{
						StartScale = this.Scale;
						// ScaleOrigin is relative (0 to 1), matching the anchor's range, so zoom
						// pivots at the fingers.
						this.AnchorX = e.ScaleOrigin.X;
						this.AnchorY = e.ScaleOrigin.Y;
						break;
					}
				case GestureStatus.Running:
					{
                        
						// e.Scale is the change since the last update. For example, Scale 2,
						// StartScale 2 and e.Scale 1.1 give 2 + 0.1 × 2 = 2.2.
						double current = this.Scale + (e.Scale - 1) * StartScale;
						double max = MAX_SCALE * (1 + OVERSHOOT);
						double min = MIN_SCALE * (1 - OVERSHOOT);
						this.Scale = Clamp(current, min, max);
						break;
					}
				case GestureStatus.Completed:
					{
						// Springs back to the nearest limit if the pinch ended in the overshoot
						// band.
						if (this.Scale > MAX_SCALE)
						{
							this.ScaleTo(MAX_SCALE, 250, Easing.SpringOut);
						}
						else if (this.Scale < MIN_SCALE)
						{
							this.ScaleTo(MIN_SCALE, 250, Easing.SpringOut);
						}
						break;
					}
			}
		}

		T Clamp<T>(T value, T minimum, T maximum) where T : IComparable
		{
			if (value.CompareTo(minimum) < 0)
				return minimum;
			else if (value.CompareTo(maximum) > 0)
				return maximum;
			else
				return value;
		}
	}
}
