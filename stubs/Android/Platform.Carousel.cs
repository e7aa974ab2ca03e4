// Stand-in for what Xamarin.Forms.Platform.Android's CarouselViewRenderer does with a shown CarouselView: when it
// gets its items (on being shown, and each time ItemsSource changes) it makes the item at its position the
// CurrentItem (UpdateInitialPosition), which raises CurrentItemChanged.
using System.ComponentModel;
using System.Linq;

namespace Xamarin.Forms.Platform.Android
{
    public static partial class Platform
    {
        static void ShowCarousels(Element element)
        {
            if (element is CarouselView carousel)
            {
                carousel.PropertyChanged -= OnCarouselPropertyChanged;
                carousel.PropertyChanged += OnCarouselPropertyChanged;
                UpdateInitialPosition(carousel);
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                ShowCarousels(child);
            }
        }

        static void OnCarouselPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ItemsView.ItemsSource))
            {
                UpdateInitialPosition((CarouselView)sender);
            }
        }

        static void UpdateInitialPosition(CarouselView carousel)
        {
            var items = carousel.ItemsSource?.Cast<object>().ToList();
            if (items == null || items.Count == 0)
            {
                return;
            }
            int position = items.IndexOf(carousel.CurrentItem);
            if (position < 0)
            {
                position = System.Math.Min(carousel.Position, items.Count - 1);
            }
            carousel.Position = position;
            carousel.CurrentItem = items[position];
        }
    }
}
