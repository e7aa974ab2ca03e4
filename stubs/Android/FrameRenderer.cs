// Stand-in for Xamarin.Forms.Platform.Android's FrameRenderer, ElementChangedEventArgs, ColorExtensions.ToAndroid and
// Xamarin.Forms.ExportRendererAttribute: a renderer is an Android View for one element; drawing it hands a Canvas to
// its OnDraw. The renderer of an element is the one the [assembly: ExportRenderer] attributes register; as Android's
// platform does, each visible view of a page being shown gets its renderer once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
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

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            return new global::Android.Graphics.Color(Byte(self.R), Byte(self.G), Byte(self.B), Byte(self.A));
        }

        static int Byte(double component) => (int)Math.Round(255 * Math.Max(0, Math.Min(1, component)));
    }

    public class FrameRenderer : global::Android.Widget.FrameLayout
    {
        public FrameRenderer(Context context) : base(context)
        {
        }

        public Frame Element { get; private set; }

        public void SetElement(Frame element)
        {
            var old = Element;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<Frame>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
        }
    }

    public static partial class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, global::Android.Views.View> renderers = new ConditionalWeakTable<VisualElement, global::Android.Views.View>();

        // The renderer the platform gave this view, or null.
        public static global::Android.Views.View GetRenderer(VisualElement element) => renderers.TryGetValue(element, out var renderer) ? renderer : null;

        // The views an element shows: a list's header and footer (its rows are cells), nothing of a carousel (its
        // items are templates), else its logical children.
        internal static IEnumerable<Element> ShownChildren(Element element) =>
            element is ListView list ? new[] { list.HeaderElement, list.FooterElement }.Where(e => e != null)
            : element is ItemsView ? Enumerable.Empty<Element>()
            : ((IElementController)element).LogicalChildren;

        static void GiveRenderers(Element element)
        {
            if (element is VisualElement visual)
            {
                if (!visual.IsVisible)
                {
                    return;
                }
                if (GetRenderer(visual) == null && CreateRendererFor(visual) is global::Android.Views.View renderer)
                {
                    renderers.Add(visual, renderer);
                }
            }
            foreach (var child in ShownChildren(element).ToList())
            {
                GiveRenderers(child);
            }
        }

        // The renderer the registrar gives for this element's type, made with the activity as its Context and given
        // the element; null when no renderer is registered for it.
        static global::Android.Views.View CreateRendererFor(VisualElement element)
        {
            Type type = Registrar.Registered.GetHandlerType(element.GetType());
            if (type == null)
            {
                return null;
            }
            var renderer = (global::Android.Views.View)Activator.CreateInstance(type, Forms.Context);
            if (renderer is FrameRenderer frame)
            {
                frame.SetElement((Frame)element);
            }
            return renderer;
        }
    }
}
