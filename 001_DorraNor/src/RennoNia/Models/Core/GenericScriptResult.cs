namespace RennoNia.Models
{
    /// <summary>
    /// Wrapper of every API reply: Model on success, ScriptException whenever the call failed.
    /// </summary>
    public class GenericScriptResult<T>
    {
        public bool IsSuccess { get; set; }
        public T Model { get; set; }
        public ScriptException ScriptException { get; set; }
    }

    /// <summary>
    /// Error part of a failed reply; Message holds the text to show.
    /// </summary>
    public class ScriptException
    {
        public string Message { get; set; }
    }
}
