// The Resource class a Xamarin.Android build generates from Resources/ (the ids aapt2 gives this project's own
// resources: attr 0x01, drawable 0x02, id 0x03, layout 0x04, style 0x05, entries by name), holding only the
// resources the head names.
namespace SelnoNix.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int Icon_App = 0x7f020000;
        }

        public partial class Layout
        {
            public const int Tabbar = 0x7f040000;
            public const int Toolbar = 0x7f040001;
        }

        public partial class Style
        {
            public const int MainTheme = 0x7f050000;
            public const int splashscreen = 0x7f050001;
        }
    }
}
