/*
 * Declares one parameterless void method that each implementing type must supply.
 */
using Xamarin.Forms;


namespace SelnoNix.Utility
{
    public interface ExitApp
    {
        void ExitApp();

    }

}
