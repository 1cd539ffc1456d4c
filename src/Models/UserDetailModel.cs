namespace Dorriro.MobApp.SYROLIX.Models
{
    /// <summary>
    /// What a new user enters on the register page; Country and Language hold the picked IDs.
    /// </summary>
    public class UserDetailModel
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string EmailId { get; set; }

        public string MobileNo { get; set; }

        public string Password { get; set; }

        public string Country { get; set; }

        public string Language { get; set; }
    }
}
