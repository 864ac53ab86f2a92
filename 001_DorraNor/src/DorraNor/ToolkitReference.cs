namespace DorraNor
{
    /// <summary>
    /// The pages name the community toolkit's XAML namespace by its URL only, and the XAML compiler
    /// looks such a namespace up only in the assemblies this one references: this keeps the reference.
    /// </summary>
    internal static class ToolkitReference
    {
        internal static readonly System.Type StatusBarEffect = typeof(Xamarin.CommunityToolkit.Effects.StatusBarEffect);
    }
}
