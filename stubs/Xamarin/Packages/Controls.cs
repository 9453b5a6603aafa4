// Stands in for the UI packages XF.Material, Plugin.Badge, Sharpnado, FFImageLoading.Svg, MaterialDesignSvg (IconFonts) and Xamarin.Forms.Extended.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace XF.Material.Forms
{
    public static class Material
    {
        /// <summary>
        /// Does nothing here, while XF.Material's Init sets the library up for the given
        /// application.
        /// </summary>
        public static void Init(Application app)
        {
        }
    }
}

namespace XF.Material.Forms.UI
{
    public class MaterialCard : Frame
    {
    }

    public class MaterialButton : Button
    {
    }
}

namespace XF.Material.Forms.UI.Dialogs
{
    /// <summary>
    /// Has no members here; XF.Material's MaterialDialog offers its dialogs through a static
    /// Instance.
    /// </summary>
    public static class MaterialDialog
    {
    }
}

namespace Plugin.Badge.Abstractions
{
    public static class TabBadge
    {
        public static readonly BindableProperty BadgeTextProperty = BindableProperty.CreateAttached("BadgeText", typeof(string), typeof(TabBadge), null);

        public static string GetBadgeText(BindableObject view)
        {
            return (string)view.GetValue(BadgeTextProperty);
        }

        public static void SetBadgeText(BindableObject view, string value)
        {
            view.SetValue(BadgeTextProperty, value);
        }
    }

    public class BadgeView : ContentView
    {
        public string BadgeText { get; set; }
    }
}

namespace Sharpnado.Tabs
{
    public static class Initializer
    {
        /// <summary>
        /// Ignores both logging flags and sets up nothing, unlike Sharpnado's initializer.
        /// </summary>
        public static void Initialize(bool loggerEnable, bool debugLogEnable)
        {
        }
    }
}

namespace Sharpnado.Shades
{
    public static class Initializer
    {
        public static void Initialize(bool loggerEnable, bool debugLogEnable)
        {
        }
    }
}

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : Image
    {
    }
}

namespace IconFonts
{
    public static class MaterialIconFont
    {
        public const string TrashCanOutline = "trash-can-outline";
    }

    public class MaterialIconSource : IMarkupExtension<ImageSource>
    {
        public string Name { get; set; }

        public ImageSource ProvideValue(IServiceProvider serviceProvider)
        {
            return ImageSource.FromFile(Name + ".svg");
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}

namespace Xamarin.Forms.Extended
{
    public class InfiniteScrollCollection<T> : ObservableCollection<T>
    {
        public Func<Task<IEnumerable<T>>> OnLoadMore { get; set; }

        public Func<bool> OnCanLoadMore { get; set; }

        public bool IsLoadingMore { get; private set; }

        public async Task LoadMoreAsync()
        {
            if (IsLoadingMore || OnLoadMore == null || (OnCanLoadMore != null && !OnCanLoadMore()))
            {
                return;
            }
            IsLoadingMore = true;
            try
            {
                foreach (var item in await OnLoadMore())
                {
                    Add(item);
                }
            }
            finally
            {
                IsLoadingMore = false;
            }
        }
    }
}
