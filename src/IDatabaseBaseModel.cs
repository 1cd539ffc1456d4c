namespace Dorriro.MobApp.SYROLIX
{
    /// <summary>
    /// A row of a local database table, found by its ID.
    /// </summary>
    public interface IDatabaseBaseModel
    {
        int ID { get; set; }
    }
}
