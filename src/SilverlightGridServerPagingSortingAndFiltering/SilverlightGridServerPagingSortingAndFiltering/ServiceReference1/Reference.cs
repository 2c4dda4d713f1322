/*
 * Defines the client types for the data service: a context and the Customers entity, which is
 * keyed by CustomerID. The context maps server type names that begin with NorthwindModel to
 * classes in this namespace and back. It also exposes the Customers entity set. The constructor
 * plugs the two resolver methods into the context so that type names are translated in both
 * directions.
 */
#pragma warning disable 1591

namespace SilverlightGridServerPagingSortingAndFiltering.ServiceReference1 {
    /// <summary>
    /// There are no comments for NorthwindEntities in the schema.
    /// </summary>
    public class NorthwindEntities : global::System.Data.Services.Client.DataServiceContext {
        /// <summary>
        /// Initialize a new NorthwindEntities object.
        /// </summary>
        public NorthwindEntities(global::System.Uri serviceRoot) : 
                base(serviceRoot) {
            this.ResolveName = new global::System.Func<global::System.Type, string>(this.ResolveNameFromType);
            this.ResolveType = new global::System.Func<string, global::System.Type>(this.ResolveTypeFromName);
        }
        protected global::System.Type ResolveTypeFromName(string typeName) {
            if (typeName.StartsWith("NorthwindModel", global::System.StringComparison.Ordinal)) {
                // Substring(14) drops the 14 characters of NorthwindModel but keeps the dot, so
                // NorthwindModel.Customers becomes
                // SilverlightGridServerPagingSortingAndFiltering.ServiceReference1.Customers; the
                // true argument makes a missing class throw instead of returning null.
                return this.GetType().Assembly.GetType(string.Concat("SilverlightGridServerPagingSortingAndFiltering.ServiceReference1", typeName.Substring(14)), true);
            }
            else {
                return null;
            }
        }
        protected string ResolveNameFromType(global::System.Type clientType) {
            if (clientType.Namespace.Equals("SilverlightGridServerPagingSortingAndFiltering.ServiceReference1", global::System.StringComparison.Ordinal)) {
                // Inverse mapping: a class in this namespace named Customers is sent as
                // NorthwindModel.Customers, while types from other namespaces give null.
                return string.Concat("NorthwindModel.", clientType.Name);
            }
            else {
                return null;
            }
        }

        private global::System.Data.Services.Client.DataServiceQuery<Customers> _Customers;

        /// <summary>
        /// There are no comments for Customers in the schema.
        /// </summary>
        public global::System.Data.Services.Client.DataServiceQuery<Customers> Customers {
            get {
                // The query is created on first access, and later calls return the same instance.
                if ((this._Customers == null)) {
                    this._Customers = base.CreateQuery<Customers>("Customers");
                }
                return this._Customers;
            }
        }
        /// <summary>
        /// There are no comments for Customers in the schema.
        /// </summary>
        public void AddToCustomers(Customers customers) {
            // Adds the object to the context's tracking for the Customers set; nothing is sent
            // until changes are saved.
            base.AddObject("Customers", customers);
        }
    }
    /// <summary>
    /// Marks CustomerID as the key the client uses to identify each customer entity.
    /// </summary>
    [global::System.Data.Services.Common.DataServiceKeyAttribute("CustomerID")]
    public class Customers {
        public string CustomerID { get; set; }
        public string CompanyName { get; set; }
        public string ContactName { get; set; }
        public string ContactTitle { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Region { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
    }
}

#pragma warning restore 1591
