using Newtonsoft.Json;
using SQLite;

namespace LeistungApp.Models
{
    [Table("Users")]
    public class User
    {
        /// <summary>
        /// Only Id, KundenNr, Domain and Username are stored locally. The Ignore properties below
        /// exist only in memory and must be set again after loading.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string KundenNr { get; set; }
        public string Domain { get; set; }
        public string Username { get; set; }

        /// <summary>
        /// App login.
        /// </summary>
        [Ignore]
        public string AppLogin { get; set; }

        /// <summary>
        /// App password.
        /// </summary>
        [Ignore]
        public string AppPassword { get; set; }

        /// <summary>
        /// Webservice URI.
        /// </summary>
        [Ignore]
        public string SeldenorWebserviceURI { get; set; }

        /// <summary>
        /// Guid of current user.
        /// </summary>
        [Ignore]
        public string UserGuid { get; set; }
    }
}
