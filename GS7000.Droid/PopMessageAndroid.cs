/*
 * Shows PopMessage alerts as Android toasts, resolved by shared code through Xamarin.Forms'
 * DependencyService. It uses the application context rather than an activity, and the two methods
 * differ only in how long the toast stays on screen.
 */
using Android.Widget;

[assembly: Xamarin.Forms.Dependency(typeof(GS7000.Droid.PopMessageAndroid))]

namespace GS7000.Droid
{
    // Android's side of PopMessage: a Toast.
    public class PopMessageAndroid : PopMessage
    {
        public void LongAlert(string message)
        {
            Toast.MakeText(Android.App.Application.Context, message, ToastLength.Long).Show();
        }

        public void ShortAlert(string message)
        {
            Toast.MakeText(Android.App.Application.Context, message, ToastLength.Short).Show();
        }
    }
}
