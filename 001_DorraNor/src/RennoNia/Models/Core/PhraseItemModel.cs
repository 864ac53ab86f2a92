namespace RennoNia.Models
{
    /// <summary>
    /// One entry of a lookup list sent by the server.
    /// </summary>
    public class PhraseItemModel
    {
        public int Id { get; set; }
        public string Text { get; set; }
        public string FormattedText { get; set; }
        public string Value { get; set; }
        public bool Selected { get; set; }
        public string ItemGroup { get; set; }
    }
}
