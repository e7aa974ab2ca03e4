/*
 * Turns a venue's stored style strings into concrete UI values: ColorePagina selects a main and a
 * dark colour from the application's resource dictionary and a background image file, and Font
 * selects a platform font family and a point size. Each lookup is a switch on plain strings, and
 * unknown or null values fall back to the orange theme, the default font family and size 21. The
 * Android and iOS branches name the same fonts differently, so adding a font means a case per
 * platform in FontSetter plus a case in both size methods.
 */
using SelnoNix.Oggetti;
using System;

namespace SelnoNix.Utility
{
    public static class SetterColori
    {
        /// <summary>
        /// Colour names map to resource keys such as "BluHangover"; each key must exist in
        /// Application.Current.Resources and hold a Color, or the indexer or the cast throws.
        /// Unknown names, and a null ColorePagina, end on the orange resource.
        /// </summary>
        public static Xamarin.Forms.Color ColorePrimario(OggettoLocale Locale)
        {
            switch (Locale.ColorePagina)
            {
                case "Blu":
                    return (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["BluHangover"];
                case "Verde":
                    return (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["VerdeHangover"];
                case "Oro":
                    return (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["OroHangover"];
                case "Nero":
                    return (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["NeroHangover"];
                case "Arancio":
                    return (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["ArancioHangover"];
                default:
                    return (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["ArancioHangover"];
            }
        }

        /// <summary>
        /// Same mapping onto the darker "Scuro" resources, again with orange as the fallback.
        /// </summary>
        public static Xamarin.Forms.Color ColoreScuro(OggettoLocale Locale)
        {
            switch (Locale.ColorePagina)
            {
                case "Blu":
                    return (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["BluScuro"];
                case "Verde":
                    return (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["VerdeScuro"];
                case "Oro":
                    return (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["OroScuro"];
                case "Nero":
                    return (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["NeroScuro"];
                case "Arancio":
                    return (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["ArancioScuro"];
                default:
                    return (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["ArancioScuro"];
            }
        }

        /// <summary>
        /// Android uses .png for all five colours, while iOS uses .jpeg for four of them but .png
        /// for orange and the fallback, so renamed image files must follow that split. Any platform
        /// other than Android and iOS always gets the orange .png.
        /// </summary>
        public static String ImmagineBackground(OggettoLocale Locale)
        {
            if (Xamarin.Forms.Device.RuntimePlatform.Equals(Xamarin.Forms.Device.Android))
            {
                switch (Locale.ColorePagina)
                {
                    case "Blu":
                        return "sfondo_blu.png";
                    case "Verde":
                        return "sfondo_verde.png";
                    case "Oro":
                        return "sfondo_oro.png";
                    case "Nero":
                        return "sfondo_nero.png";
                    case "Arancio":
                        return "sfondo_arancio.png";
                    default:
                        return "sfondo_arancio.png";
                }
            }
            else if (Xamarin.Forms.Device.RuntimePlatform.Equals(Xamarin.Forms.Device.iOS))
            {
                switch (Locale.ColorePagina)
                {
                    case "Blu":
                        return "sfondo_blu.jpeg";
                    case "Verde":
                        return "sfondo_verde.jpeg";
                    case "Oro":
                        return "sfondo_oro.jpeg";
                    case "Nero":
                        return "sfondo_nero.jpeg";
                    case "Arancio":
                        return "sfondo_arancio.png";
                    default:
                        return "sfondo_arancio.png";
                }
            } else
            {
                return "sfondo_arancio.png";
            }

        }

        /// <summary>
        /// iOS refers to a font by its registered font name, while Android uses the Xamarin.Forms
        /// "file#family" form pointing at a bundled font file; e.g. "Cinema St" gives
        /// "CinemaRegular" on iOS and "cinema_st.ttf#cinema_st" on Android. Unknown names take the
        /// default family, and any other platform gets null.
        /// </summary>
        public static String FontSetter(OggettoLocale locale)
        {
            if (Xamarin.Forms.Device.RuntimePlatform.Equals(Xamarin.Forms.Device.iOS))
            {
                switch (locale.Font)
                {
                    case "Deco Future Black":
                        return "DecoFutureBlackRegular";
                    case "Alba Super":
                        return "My-FontRegular";

                    case "American_Captain":
                        return "American-CaptainRegular";

                    case "bits indian calligra":
                        return "bitsindiancalligra-Regular";

                    case "Cinema St":
                        return "CinemaRegular";

                    case "Indiana":
                        return "IndianaBold-Italic";

                    case "Indiana State":
                        return "IndianaStateRegular";

                    case "Master of break":
                        return "MasterOfBreakRegular";

                    case "Queen of Heaven":
                        return "QueenOfHeavenRegular";

                    default:
                        return Xamarin.Forms.Font.Default.FontFamily;
                }
            }
            else if (Xamarin.Forms.Device.RuntimePlatform.Equals(Xamarin.Forms.Device.Android))
            {
                switch (locale.Font)
                {
                    case "Deco Future Black":
                        return "Deco-Future-Black.ttf#Deco-Future-Black";

                    case "Alba Super":
                        return "Albas.otf#Albas";

                    case "American_Captain":
                        return "American_Captain.ttf#American_Captain";

                    case "bits indian calligra":
                        return "bitsindiancalligra-Regular.ttf#bitsindiancalligra-Regular";

                    case "Cinema St":
                        return "cinema_st.ttf#cinema_st";

                    case "Indiana":
                        return "Indiana_Bold_Italic.otf#Indiana_Bold_Italic";

                    case "Indiana State":
                        return "Indiana_State.ttf#Indiana_State";

                    case "Master of break":
                        return "master_of_break.ttf#master_of_break";

                    case "Queen of Heaven":
                        return "Queen_of_Heaven.ttf#Queen_of_Heaven";

                    default:
                        return Xamarin.Forms.Font.Default.FontFamily;
                }
            }
            else return null;

        }
        /// <summary>
        /// Point size for each venue font; an empty Font and any unknown name give 21, while e.g.
        /// "Deco Future Black" gives 40. "La Chim de 23:50" has a size here but no case in
        /// FontSetter, so it keeps the default family at size 35.
        /// </summary>
        public static int GrandezzaFont(OggettoLocale locale)
        {
            switch (locale.Font)
            {
                case "":
                    return 21;
                case "Indiana State":
                    return 35;

                case "La Chim de 23:50":
                    return 35;

                case "Master of break":
                    return 23;

                case "Cinema St":
                    return 25;

                case "Deco Future Black":
                    return 40;

                case "Alba Super":
                    return 30;

                case "Queen of Heaven":
                    return 30;

                case "Indiana":
                    return 25;

                case "bits indian calligra":
                    return 40;

                default:
                    return 21;

            }

        }


        /// <summary>
        /// Returns the same sizes as GrandezzaFont as text, case for case, so a change to one table
        /// must be repeated in the other; e.g. "Indiana State" gives "35" here and 35 there.
        /// </summary>
        public static String GrandezzaFontString(OggettoLocale locale)
        {
            switch (locale.Font)
            {
                case "":
                    return "21";
                case "Indiana State":
                    return "35";

                case "La Chim de 23:50":
                    return "35";

                case "Master of break":
                    return "23";

                case "Cinema St":
                    return "25";

                case "Deco Future Black":
                    return "40";

                case "Alba Super":
                    return "30";

                case "Queen of Heaven":
                    return "30";

                case "Indiana":
                    return "25";

                case "bits indian calligra":
                    return "40";

                default:
                    return "21";

            }

        }


    }
}
