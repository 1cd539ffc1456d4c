namespace Dorriro.MobApp.SYROLIX.Statics
{
    /// <summary>
    /// Texts shown by the app.
    /// </summary>
    public static class Strings
    {
        public const string AppTitle = "Dorriro";
    }
}
