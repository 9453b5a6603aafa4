/*
 * Entry subclass that adds bindable border color, border width, border radius, and left and right
 * padding. Each CLR property only wraps GetValue and SetValue on its static BindableProperty, so
 * styles and bindings can target it. The defaults are transparent, 0, 0, 5 and 5. Nothing in this
 * class draws or applies these values itself.
 */
using Solmedex.Helpers;
using System;
using Xamarin.Forms;

namespace Solmedex.CustomRenders
{

    public class EntryEx : Entry
    {
        public static BindableProperty BorderColorProperty = BindableProperty.Create<EntryEx, Color>(o => o.BorderColor, Color.Transparent);

        /// <summary>
        /// The literal 0 becomes a Single default, because the generic overload types the default
        /// as the property's type.
        /// </summary>
        public static BindableProperty BorderWidthProperty = BindableProperty.Create<EntryEx, Single>(o => o.BorderWidth, 0);

        public static BindableProperty BorderRadiusProperty = BindableProperty.Create<EntryEx, Single>(o => o.BorderRadius, 0);

        /// <summary>
        /// Both paddings default to 5, unlike the border values, which default to zero or
        /// transparent.
        /// </summary>
        public static BindableProperty LeftPaddingProperty = BindableProperty.Create<EntryEx, int>(o => o.LeftPadding, 5);

        public static BindableProperty RightPaddingProperty = BindableProperty.Create<EntryEx, int>(o => o.RightPadding, 5);



        public EntryEx() : base()
        {
        }

        public Color BorderColor
        {
            get
            {
                return (Color)GetValue(BorderColorProperty);
            }
            set
            {
                SetValue(BorderColorProperty, value);
            }
        }

        public Single BorderWidth
        {
            get
            {
                // The unboxing cast must match the Single type the property was created with.
                return ((Single)GetValue(BorderWidthProperty));
            }
            set
            {
                SetValue(BorderWidthProperty, value);
            }
        }


        public Single BorderRadius
        {
            get
            {
                return ((Single)GetValue(BorderRadiusProperty));
            }
            set
            {
                SetValue(BorderRadiusProperty, value);
            }
        }

        public int LeftPadding
        {
            get
            {
                // The unboxing cast must match the int type given when LeftPaddingProperty was
                // created.
                return ((int)GetValue(LeftPaddingProperty));
            }
            set
            {
                SetValue(LeftPaddingProperty, value);
            }
        }

        public int RightPadding
        {
            get
            {
                return ((int)GetValue(RightPaddingProperty));
            }
            set
            {
                SetValue(RightPaddingProperty, value);
            }
        }

    }
}
