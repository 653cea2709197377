/*
 * Shows a two-state LED by setting a Border's background to lime green for led_green and to gray
 * otherwise.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace MatrixUpdate
{
    public class XCover
    {
        public enum LED_Status
        {
            led_default,
            led_green
        }

        public static void setLedStatus(LED_Status status, Border led)
        {
            led.Background = status == LED_Status.led_green ? Brushes.LimeGreen : Brushes.Gray;
        }
    }
}
