/*
 * Marks a model that carries a replaceable list of attachment strings.
 */
using System.Collections.ObjectModel;

namespace PublicHousingApp.Interfaces
{
	public interface IHasAttachments
	{
		ObservableCollection<string> Attachments { get; set; }
	}
}
