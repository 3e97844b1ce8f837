/*
 * A Xamarin.Forms routing effect resolved by the "XamarinDocs.TouchEffect" id; OnTouchAction
 * raises TouchAction with the element as sender, or does nothing without subscribers.
 */
using Xamarin.Forms;

namespace LanteTor.Touch
{

    public class TouchEffect : RoutingEffect
    {
        public event TouchActionEventHandler TouchAction;

        public bool Capture { set; get; }

        public TouchEffect() : base("XamarinDocs.TouchEffect")
        {
        }

        public void OnTouchAction(Element element, TouchActionEventArgs args)
        {
            TouchAction?.Invoke(element, args);
        }
    }
}
