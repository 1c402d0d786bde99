/*
 * Declares OnRateChanged, a void callback taking a sender and RatingBarRateEventArgs.
 */
using System.Windows.Forms;

namespace BelneTra.Controles
{
    public delegate void OnRateChanged(object sender, RatingBarRateEventArgs e);
}
