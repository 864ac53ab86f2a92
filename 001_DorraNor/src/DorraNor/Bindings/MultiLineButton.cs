/*
 * Subclasses Button with an empty constructor and no added behaviour.
 */
using Xamarin.Forms;

namespace DorraNor.Bindings
{
    public class MultiLineButton : Button
    {
        public MultiLineButton()
        {
        }
    }
}
