/*
 * Stores an authentication token, an authenticated flag and user identity fields as one SQLite
 * row, in a table that GlobalObritiaDatabase creates and clears.
 */
using SQLite;

namespace Dorriro.MobApp.SYROLIX
{
    public class AuthenticationModel : IDatabaseBaseModel
    {
        public AuthenticationModel()
        {
        }
        //ID is primaryKey
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public bool IsAuthenticated { get; set; }

        public string AuthenticationToken { get; set; }

        public long UserID { get; set; }

        public string UserName { get; set; }
        public long CountryID { get; set; }

        public string LoginEmail { get; set; }
    }
}
