// Stand-in for the renderer side of Xamarin.Forms.Platform.Android: ExportRendererAttribute, the renderer
// base classes the parts derive from (VisualElementRenderer, ViewRenderer, EntryRenderer, LabelRenderer)
// with their native controls kept in step with the element, PlatformEffect, and Platform, which creates
// the renderers of a page's elements and attaches their effects. No layout, no drawing.
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }

        /// <summary>The native view the device acts on: a renderer's Control.</summary>
        AView View { get; }

        void SetElement(VisualElement element);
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

    public abstract class PlatformEffect : PlatformEffect<ViewGroup, AView>
    {
    }

    public abstract class VisualElementRenderer<TElement> : ViewGroup, IVisualElementRenderer, IEffectControlProvider
        where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        AView IVisualElementRenderer.View => NativeView;

        /// <summary>The view that stands for the element: its control, or the renderer itself.</summary>
        protected virtual AView NativeView => this;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= ElementPropertyChanged;
                oldElement.FocusChangeRequested -= ElementFocusChangeRequested;
            }

            Element = (TElement)element;
            Element.PropertyChanged += ElementPropertyChanged;
            Element.FocusChangeRequested += ElementFocusChangeRequested;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));

            // Attaches the element's effects through RegisterEffect, now that the control exists.
            ((IElementController)Element).EffectControlProvider = this;
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        void ElementPropertyChanged(object sender, PropertyChangedEventArgs e) => OnElementPropertyChanged(sender, e);

        // The element's Focus() and Unfocus() act on the native view.
        void ElementFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            if (e.Focus)
            {
                e.Result = NativeView.RequestFocus();
            }
            else
            {
                NativeView.ClearFocus();
            }
        }

        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platformEffect)
            {
                platformEffect.SetContainer(this);
                platformEffect.SetControl(NativeView);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Element.PropertyChanged -= ElementPropertyChanged;
                Element.FocusChangeRequested -= ElementFocusChangeRequested;
                ((IElementController)Element).EffectControlProvider = null;
                Platform.Forget(Element);
            }

            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View
        where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected override AView NativeView => Control;

        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    public class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
            {
                return;
            }

            if (Control == null)
            {
                SetNativeControl(new EditText(Context));
                // What is typed into the field goes to the element.
                Control.TextChanged += (s, args) =>
                {
                    var text = args.Text == null ? string.Empty : string.Concat(args.Text);
                    if (Element != null && (Element.Text ?? string.Empty) != text)
                    {
                        ((IElementController)Element).SetValueFromRenderer(Entry.TextProperty, text);
                    }
                };
            }

            UpdateText();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Entry.TextProperty.PropertyName)
            {
                UpdateText();
            }
        }

        void UpdateText()
        {
            if ((Element.Text ?? string.Empty) != Control.Text)
            {
                Control.Text = Element.Text;
            }
        }
    }

    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        public LabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
            {
                return;
            }

            if (Control == null)
            {
                SetNativeControl(new TextView(Context));
            }

            UpdateText();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Label.TextProperty.PropertyName || e.PropertyName == Label.FormattedTextProperty.PropertyName)
            {
                UpdateText();
            }
        }

        void UpdateText() => Control.Text = Element.FormattedText?.ToString() ?? Element.Text;
    }

    public static class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> s_renderers =
            new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        /// <summary>
        /// Stand-in: puts the element and its logical descendants on the platform and creates, once per
        /// element, the renderers of those that have a registered renderer, attaching their effects. Call it before showing a page (or a
        /// view added to it later, e.g. a list row).
        /// </summary>
        public static void EnsureRenderers(Element element)
        {
            foreach (var visualElement in new[] { element }.Concat(((IElementController)element).Descendants()).OfType<VisualElement>())
            {
                // The element is on the device now: e.g. a page's DisplayAlert is shown from here on.
                visualElement.IsPlatformEnabled = true;
                if (GetRenderer(visualElement) == null
                    && Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(visualElement, Forms.Context) is IVisualElementRenderer renderer)
                {
                    s_renderers.Add(visualElement, renderer);
                    renderer.SetElement(visualElement);
                }
            }
        }

        public static IVisualElementRenderer GetRenderer(VisualElement element) =>
            s_renderers.TryGetValue(element, out var renderer) ? renderer : null;

        internal static void Forget(VisualElement element) => s_renderers.Remove(element);
    }
}
