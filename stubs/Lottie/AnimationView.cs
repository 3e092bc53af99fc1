// Stands in for Lottie.Forms.AnimationView: a view that plays a Lottie animation. The stand-in device
// draws no frames, so a played animation finishes on the next turn of the main thread.
using System;
using Xamarin.Forms;

namespace Lottie.Forms
{
    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(object), typeof(AnimationView), default(object));

        public static readonly BindableProperty AnimationSourceProperty = BindableProperty.Create(nameof(AnimationSource), typeof(AnimationSource), typeof(AnimationView), AnimationSource.AssetOrBundle);

        public static readonly BindableProperty RepeatModeProperty = BindableProperty.Create(nameof(RepeatMode), typeof(RepeatMode), typeof(AnimationView), RepeatMode.Restart);

        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(AnimationView), true);

        /// <summary>
        /// The animation: a file name among the app's assets, or a resource:// address when
        /// AnimationSource is EmbeddedResource.
        /// </summary>
        public object Animation
        {
            get => GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        public AnimationSource AnimationSource
        {
            get => (AnimationSource)GetValue(AnimationSourceProperty);
            set => SetValue(AnimationSourceProperty, value);
        }

        public RepeatMode RepeatMode
        {
            get => (RepeatMode)GetValue(RepeatModeProperty);
            set => SetValue(RepeatModeProperty, value);
        }

        /// <summary>
        /// When true the animation plays as soon as the view is placed on a page.
        /// </summary>
        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public bool IsAnimating { get; private set; }

        public event EventHandler OnFinishedAnimation;

        /// <summary>
        /// Starts the animation. An infinitely repeating animation keeps playing; any other ends on
        /// the next turn of the main thread and raises OnFinishedAnimation.
        /// </summary>
        public void PlayAnimation()
        {
            IsAnimating = true;
            if (RepeatMode == RepeatMode.Infinite)
                return;
            Device.BeginInvokeOnMainThread(() =>
            {
                IsAnimating = false;
                OnFinishedAnimation?.Invoke(this, EventArgs.Empty);
            });
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent != null && AutoPlay && !IsAnimating)
                PlayAnimation();
        }
    }

    public enum AnimationSource
    {
        AssetOrBundle = 0,
        EmbeddedResource = 4,
    }

    public enum RepeatMode
    {
        Restart = 1,
        Reverse = 2,
        Infinite = -1,
    }
}
