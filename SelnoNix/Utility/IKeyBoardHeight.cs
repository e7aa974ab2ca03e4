/*
 * Declares one void method that implementers must provide, taking a Xamarin.Forms StackLayout.
 */
using Xamarin.Forms;

namespace SelnoNix.Utility
{
    public interface IKeyBoardHeight
    {
        void ApparizioneTastiera(StackLayout toolbar);

    }
}
