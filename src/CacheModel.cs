using SQLite;
namespace Dorriro.MobApp.SYROLIX
{
    /// <summary>
    /// Cache Model for Json to be stored as string
    /// </summary>
    public class CacheModel 
    {
        /// <summary>
        /// Holds one response as a JSON string under its key; saving the same key again replaces
        /// the earlier entry.
        /// </summary>
        public CacheModel()
        {
        }

        //Key is primarykey
        [PrimaryKey]
        public string Key { get; set; }

        public string Content { get; set; }
    }
}
