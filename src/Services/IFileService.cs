/*
 * Persists app models and named items, manages photos and files tied to a given model, and saves
 * suburb and emergency contact data from streams for later loading. Models are loaded by type and
 * items by name; DeleteModel removes by runtime type, by type parameter, or by instance.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using PublicHousingApp.Classes;
using PublicHousingApp.Models;

namespace PublicHousingApp.Services
{
	public interface IFileService
	{
		Task SaveModel(BaseModel questionnaire);
		Task SaveItem(object item, string name);
		Task<T> LoadModel<T>() where T : BaseModel;
		Task<T> LoadItem<T>(string name);
		Task DeleteModel(System.Type type);
		Task DeleteModel<T>();
		Task DeleteModel<T>(T model);
		Task DeleteItem(object item, string name);
		Task<string[]> GetPhotos(BaseModel questionnaire);
		Task<string> CopyPhoto(BaseModel questionnaire, string imageName, string fileName);
		Task<string> CopyFile(BaseModel questionnaire, byte[] data, string fileName);
		Task<bool> DeletePhoto(BaseModel questionnaire, string fileName);

		Task<List<Suburb>> LoadSuburbFile();
		Task SaveSuburbFile(Stream stream);

		Task SaveEmergencyContactsFile(Stream stream);
		Task<EmergencyContact[]> LoadEmergencyContactsFile();
	}
}
