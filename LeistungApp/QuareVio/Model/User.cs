/*
 * User record that arrives as the data of a login response. It carries identity, credentials,
 * service endpoints, licence flags, timestamps and a domain list. Properties map to JSON by their
 * names as they stand, so renaming one changes which JSON field fills it.
 */
using System;
using System.Collections.Generic;

namespace QuareVio.Model
{
    public class User
    {
        public string _id { get; set; }
        public string _companyID { get; set; }
        public int adrnr { get; set; }
        /// <summary>
        /// Nullable, so an absent staff number stays null, while adrnr falls back to 0.
        /// </summary>
        public int? staffnr { get; set; }
        public bool inactive { get; set; }
        public string username { get; set; }
        public string email { get; set; }
        public string windowsUsername { get; set; }
        public string password { get; set; }
        public string title { get; set; }
        public string name { get; set; }
        public string prename { get; set; }

        public string seldenorUserUsername { get; set; }
        public string seldenorUserPassword { get; set; }
        public string seldenorRestServiceURI { get; set; }
        public string dblibWebSrvcURI { get; set; }
        public string mongoDBURI { get; set; }
        public string mongoDBCatalog { get; set; }
        public string alfrescoUri { get; set; }
        public string alfrescoUsername { get; set; }

        public string nodeRestServiceURI { get; set; }

        public string companysinfoid { get; set; }
        public string sinfoBezPersGuid { get; set; }
        public Licence userLicence { get; set; }

        /// <summary>
        /// These DateTimes are not nullable, so a field missing from the JSON leaves
        /// DateTime.MinValue.
        /// </summary>
        public DateTime lastModified { get; set; }
        public DateTime lastLogin { get; set; }
        public DateTime userCreated { get; set; }

        public List<Domain> domains { get; set; }
        public List<string> guid { get; set; }
    }

    public class Licence
    {
        public bool isSuperAdmin { get; set; }
        public bool isCompanyAdmin { get; set; }
    }

    public class Domain
    {
        public string Name { get; set; }
    }
}
