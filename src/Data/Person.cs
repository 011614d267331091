/*
 * Describes a person with name, birth date, contact details and an address.
 */
namespace PublicHousingApp.Data
{
    public class Person
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string DOB { get; set; }
        public Address Address { get; set; }
        public string MainContactNumber { get; set; }
        public string AlternativeContactNumber { get; set; }
        public string Email { get; set; }
        public string Gender { get; set; }
        public int ContactType { get; set; }

        /// <summary>
        /// Creating the Address here means a new Person never starts with a null Address.
        /// </summary>
        public Person()
        {
            this.Address = new Data.Address();
        }
    }
}
