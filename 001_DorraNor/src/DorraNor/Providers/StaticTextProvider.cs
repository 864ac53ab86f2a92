using Newtonsoft.Json;
using Plugin.Connectivity;
using RennoNia.Models;
using RennoNia.Models.Shift.StaticTextItems;
using Xamarin.Essentials;

namespace DorraNor.Providers
{
    public class StaticTextProvider
    {
    }
}
