// Stands in for Xamarin.Forms.Platform.Android: FormsAppCompatActivity (which loads the app onto the device's
// screen), the renderer and effect bases, ElementChangedEventArgs and ColorExtensions.
using System;
using System.ComponentModel;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The activity that hosts a Xamarin.Forms application.
    /// </summary>
    public class FormsAppCompatActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
        }

        /// <summary>
        /// Makes the application current, puts it on the device's screen and starts it.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            if (application == null)
                throw new ArgumentNullException(nameof(application));
            Application.Current = application;
            DeviceScreen.Attach(application);
            application.SendStart();
        }
    }

    public class CellRenderer : IRegisterable
    {
        protected virtual global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent, Context context)
        {
            return convertView ?? new global::Android.Views.View(context);
        }

        public global::Android.Views.View GetCell(Cell item, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent, Context context)
        {
            return GetCellCore(item, convertView, parent, context);
        }
    }

    public class ViewCellRenderer : CellRenderer
    {
        protected override global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent, Context context)
        {
            return base.GetCellCore(item, convertView, parent, context);
        }
    }

    /// <summary>
    /// An effect on Android: Container is the element's native container, Control its native control.
    /// </summary>
    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.ViewGroup, global::Android.Views.View>
    {
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            var argb = ((int)(self.A * 255) << 24) | ((int)(self.R * 255) << 16) | ((int)(self.G * 255) << 8) | (int)(self.B * 255);
            return new global::Android.Graphics.Color(argb);
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    /// <summary>
    /// Renders a Xamarin.Forms view with a native control (inside the renderer's view), and attaches the view's
    /// effects to them.
    /// </summary>
    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup, IVisualElementRenderer, IEffectControlProvider
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        global::Android.Views.View IVisualElementRenderer.View => this;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnElementPropertyChanged;
                oldElement.FocusChangeRequested -= OnFocusChangeRequested;
                ((IElementController)oldElement).EffectControlProvider = null;
            }
            Element = (TView)element;
            if (Element != null)
            {
                Element.PropertyChanged += OnElementPropertyChanged;
                Element.FocusChangeRequested += OnFocusChangeRequested;
            }
            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
            if (Element != null)
                ((IElementController)Element).EffectControlProvider = this;
        }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }

        /// <summary>
        /// The base method does nothing in this stub, while the Xamarin.Forms ViewRenderer also
        /// raises its ElementChanged events from here.
        /// </summary>
        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// The app's Focus() and Unfocus(): the native view takes or gives up the focus, which the element then shows.
        /// </summary>
        void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            // This stub makes every focus request succeed and sets IsFocused straight from the
            // request, whereas Xamarin.Forms asks the native control to take or clear focus and
            // sets IsFocused from its focus listener.
            e.Result = true;
            ((IElementController)Element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, e.Focus);
        }

        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platformEffect)
            {
                platformEffect.SetContainer(this);
                platformEffect.SetControl(Control);
            }
        }

        /// <summary>
        /// Lets go of the element: its effects are detached.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Element.PropertyChanged -= OnElementPropertyChanged;
                Element.FocusChangeRequested -= OnFocusChangeRequested;
                ((IElementController)Element).EffectControlProvider = null;
                Platform.Forget(Element);
                Element = null;
            }
            // The stub leaves Control attached and undisposed, unlike the Xamarin.Forms
            // ViewRenderer, which removes and disposes its native control when it is disposed.
            base.Dispose(disposing);
        }
    }
}
