/*
 * Extends Person with a member's id, full name and move-out date; AddOrUpdate starts as "Add".
 */
namespace PublicHousingApp.Data
{
    public class RemoveIndividualMemberViewModel : Person
    {
        public int MemberId { get; set; }
        public bool IsFirstRecord { get; set; }
        public string FullName { get; set; }
        public string DateMoveOut { get; set; }
        public string AddOrUpdate { get; set; }
        public RemoveIndividualMemberViewModel()
        {
            AddOrUpdate = "Add";
        }
    }
}
