// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init, FormsAppCompatActivity and the renderers, run for each control shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.OS;
using Android.Widget;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly Dictionary<Type, Type> Renderers = new Dictionary<Type, Type>();

        public static Context Context { get; private set; }

        // Registers every [assembly: ExportRenderer] of the loaded assemblies; a registered control gets its renderer when shown.
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (Renderers.Count > 0) return;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                foreach (ExportRendererAttribute r in a.GetCustomAttributes(typeof(ExportRendererAttribute), false))
                    Renderers[r.Handler] = r.Target;
            UiHost.ElementShown += Render;
        }

        static void Render(Element element)
        {
            if (!(element is VisualElement ve) || Platform.Android.Platform.GetRenderer(ve) != null) return;
            for (var t = element.GetType(); t != null; t = t.BaseType)
                if (Renderers.TryGetValue(t, out var r))
                {
                    var renderer = (IVisualElementRenderer)Activator.CreateInstance(r);
                    Platform.Android.Platform.Renderers.Add(ve, renderer);
                    renderer.SetElement(ve);
                    return;
                }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Derives from the plain Android Activity in this stub, while Xamarin.Forms derives
    /// FormsAppCompatActivity from AppCompatActivity.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>
        /// In this stub this only sets Application.Current. In Xamarin.Forms, LoadApplication also
        /// builds the platform views and sets the activity's content.
        /// </summary>
        protected void LoadApplication(Application application) => Application.Current = application;
    }

    public static class Platform
    {
        internal static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> Renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        public static IVisualElementRenderer GetRenderer(VisualElement element) => Renderers.TryGetValue(element, out var r) ? r : null;
    }

    public interface IVisualElementRenderer
    {
        global::Android.Views.View View { get; }
        void SetElement(VisualElement element);
    }

    /// <summary>
    /// Carries only NewElement here, while Xamarin.Forms' ElementChangedEventArgs also has
    /// OldElement.
    /// </summary>
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement newElement) { NewElement = newElement; }
        public TElement NewElement { get; }
    }

    public abstract class ViewRenderer<TView, TNativeView> : IVisualElementRenderer where TView : View where TNativeView : global::Android.Views.View
    {
        public Context Context { get; } = Forms.Context;
        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }
        global::Android.Views.View IVisualElementRenderer.View => Control;

        public void SetElement(VisualElement element)
        {
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (Control == null && e.NewElement != null) Control = CreateNativeControl();
        }

        protected abstract TNativeView CreateNativeControl();
    }

    public class EntryRenderer : ViewRenderer<Entry, EditText> { protected override EditText CreateNativeControl() => new EditText(Context); }
    public class EditorRenderer : ViewRenderer<Editor, EditText> { protected override EditText CreateNativeControl() => new EditText(Context); }
    public class PickerRenderer : ViewRenderer<Picker, EditText> { protected override EditText CreateNativeControl() => new EditText(Context); }
}
