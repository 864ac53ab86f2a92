/*
 * Declares StaticTextProvider, a class with no members or behavior.
 */
using Newtonsoft.Json;
using Plugin.Connectivity;
using RennoNia.Models;
using Xamarin.Essentials;

namespace DorraNor.Providers
{
    public class StaticTextProvider
    {
    }
}
