// Stands in for Xamarin.Forms.Platform.Android's Platform, IVisualElementRenderer, DefaultRenderer, SearchBarRenderer
// and CellFactory: the shown page's views get the renderers registered for them (ExportRenderer, else the default),
// list cells their cell renderer's native view, and a renderer is the effect control provider that attaches the
// element's effects; the renderers of a page gone from the app are disposed, which detaches its effects.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Widget;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.SearchBar), typeof(Xamarin.Forms.Platform.Android.SearchBarRenderer))]
namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable, System.IDisposable
    {
        VisualElement Element { get; }

        AView View { get; }

        void SetElement(VisualElement element);
    }

    public static class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        static readonly ConditionalWeakTable<Cell, AView> cells = new ConditionalWeakTable<Cell, AView>();
        static readonly Dictionary<Page, List<IVisualElementRenderer>> pageRenderers = new Dictionary<Page, List<IVisualElementRenderer>>();

        public static IVisualElementRenderer GetRenderer(VisualElement element) => renderers.TryGetValue(element, out var renderer) ? renderer : null;

        /// <summary>
        /// The renderer registered for the element's type (the default renderer when none is), given the element.
        /// </summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context) ?? new DefaultRenderer(context);
            renderers.AddOrUpdate(element, renderer);
            renderer.SetElement(element);
            return renderer;
        }

        /// <summary>
        /// The native view shown for a view (its renderer's) or a list cell (its cell renderer's); null when none.
        /// </summary>
        public static AView GetNativeView(Element element) =>
            element is Cell cell ? (cells.TryGetValue(cell, out var view) ? view : null) : element is VisualElement visual ? GetRenderer(visual)?.View : null;

        /// <summary>
        /// Disposes the renderers of pages no longer in the app, then renders what the shown page holds.
        /// </summary>
        internal static void Update(Page shown)
        {
            var app = Application.Current;
            var live = new HashSet<Page>();
            var todo = new Stack<Page>(app.NavigationProxy.ModalStack.Append(app.MainPage).Where(p => p != null));
            while (todo.Count > 0)
            {
                var page = todo.Pop();
                if (live.Add(page))
                    foreach (var child in ((IElementController)page).LogicalChildren.OfType<Page>())
                        todo.Push(child);
            }
            foreach (var page in pageRenderers.Keys.Where(p => !live.Contains(p)).ToList())
            {
                foreach (var renderer in pageRenderers[page])
                    renderer.Dispose();
                pageRenderers.Remove(page);
            }
            if (shown == null)
                return;
            if (!pageRenderers.TryGetValue(shown, out var made))
                pageRenderers[shown] = made = new List<IVisualElementRenderer>();
            Render(shown, made);
        }

        static void Render(Element element, List<IVisualElementRenderer> made)
        {
            if (element is VisualElement visual && !(element is Page) && GetRenderer(visual) == null)
                made.Add(CreateRendererWithContext(visual, DeviceScreen.Activity));
            if (element is ListView list)
            {
                for (var i = 0; i < list.TemplatedItems.Count; i++)
                {
                    RenderCell(list.TemplatedItems[i], made);
                    if (list.IsGroupingEnabled)
                        foreach (var cell in ((ITemplatedItemsList<Cell>)list.TemplatedItems).GetGroup(i))
                            RenderCell(cell, made);
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Render(child, made);
        }

        /// <summary>
        /// What the list's adapter does for a row: the cell renderer registered for the cell's type makes its view.
        /// </summary>
        static void RenderCell(Cell cell, List<IVisualElementRenderer> made)
        {
            if (!cells.TryGetValue(cell, out _))
                cells.Add(cell, Registrar.Registered.GetHandlerForObject<CellRenderer>(cell)?.GetCell(cell, null, null, DeviceScreen.Activity));
            if (cell is ViewCell viewCell && viewCell.View != null)
                Render(viewCell.View, made);
        }

        internal static void Forget(VisualElement element) => renderers.Remove(element);
    }

    /// <summary>
    /// The renderer of a view with none registered: a container with no native control.
    /// </summary>
    public class DefaultRenderer : ViewRenderer<View, AView>
    {
        public DefaultRenderer(Context context) : base(context)
        {
        }
    }

    public class SearchBarRenderer : ViewRenderer<SearchBar, SearchView>
    {
        public SearchBarRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
                SetNativeControl(new SearchView(Context));
        }
    }
}
