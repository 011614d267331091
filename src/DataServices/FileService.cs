/*
 * Keeps app data as files under the local application data folder. Each model type gets a folder
 * named after the type, holding its JSON file and an Attachments subfolder. Named items, the
 * suburb CSV and the contacts JSON sit directly in that root. Saves serialize with Newtonsoft.Json
 * and retry, while loads return null or a default when the file is absent. LoadModel rebuilds a
 * model's attachment list from the files GetPhotos finds in its Attachments folder, so files
 * written by CopyPhoto or CopyFile appear on the next load.
 */
using PublicHousingApp.Classes;
using PublicHousingApp.Models;
using PublicHousingApp.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace PublicHousingApp.DataServices;

public class FileService : IFileService
{
    /// <summary>
    /// Name of the JSON file inside each model type's folder. LoadModel and SaveModel both use it,
    /// so changing it hides models that were saved under the old name.
    /// </summary>
    public string QuestionnaireFilename = "questionnaire.json";
    /// <summary>
    /// Subfolder under each model type's folder whose files count as that model's attachments.
    /// </summary>
    public string AttachmentsFolder = "Attachments";
    

    /// <summary>
    /// Delete model from users local isolated storage
    /// </summary>
    public async Task DeleteModel<T>(T questionnaire)
    {
        // Uses the runtime type of the instance, so a derived model deletes the folder named after
        // the derived type.
        await DeleteModel(questionnaire?.GetType());
    }

    public async Task DeleteModel<T>()
    {
        await DeleteModel(typeof(T));
    }

    protected string FolderPath
    {
        // Root for every path built in this class.
        get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData); }
    }

    public async Task DeleteModel(Type type)
    {
        var folderPath = Path.Combine(FolderPath, type.Name);
        // Deletes recursively, so the saved JSON and every attachment of that model type go
        // together. A missing folder means nothing happens.
        if (Directory.Exists(folderPath))
            await Task.Run(() => { Directory.Delete(folderPath, true); });
    }

    public async Task DeleteItem(object item, string name)
    {
        // Items live directly in the root as name.json, unlike models, which sit in a per-type
        // folder.
        var filePath = Path.Combine(FolderPath, name + ".json");
        if (File.Exists(filePath)) await Task.Run(() => { File.Delete(filePath); });
    }

    /// <summary>
    /// Attempts to Load a model from users local isolated storage
    /// </summary>
    /// <returns>a model or null if model not found</returns>
    public async Task<T> LoadModel<T>() where T : BaseModel
    {
        var filePath = Path.Combine(FolderPath, typeof(T).Name, QuestionnaireFilename);
        // A missing folder or file yields null rather than an exception.
        if (!Directory.Exists(Path.GetDirectoryName(filePath) ?? throw new InvalidOperationException()) || !File.Exists(filePath))
            return null;
        using (var file = File.OpenText(filePath))
        {
            var text = await file.ReadToEndAsync();
            // Deserialization errors reach the caller; only a missing file is treated as no model.
            var model = JsonConvert.DeserializeObject<T>(text);
            // Attachments are not in the saved JSON; they are the files kept in the model's
            // Attachments folder.
            foreach (var fileName in await GetPhotos(model))
                model.Attachments.Add(new ValidatableFile { FileName = fileName, FileSize = new Validation.ValidatableObject<long> { Value = new FileInfo(fileName).Length } });
            return model;
        }
    }

    public async Task<T> LoadItem<T>(string name)
    {
        var filePath = Path.Combine(FolderPath, name + ".json");
        // When the item file is missing this returns default(T), which is null for reference types
        // and 0 for int.
        if (!Directory.Exists(Path.GetDirectoryName(filePath) ?? throw new InvalidOperationException()) || !File.Exists(filePath))
            return default(T);
        using (var file = File.OpenText(filePath))
        {
            var text = await file.ReadToEndAsync();
            try
            {
                return JsonConvert.DeserializeObject<T>(text);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }


    /// <summary>
    /// Save model to the users local isolated storage
    /// </summary>
    public async Task SaveModel(BaseModel questionnaire)
    {
        var isOk = false;
        var tryCount = 0;
        // Allows up to three attempts: tryCount goes 0, 1, 2. Each failure is followed by a 200 ms
        // wait, and if the third attempt also fails the method throws.
        while (tryCount < 3 && isOk == false)
        {
            try
            {
                // Serialization runs inside the try, so a serialization failure is retried too.
                var serializedText = JsonConvert.SerializeObject(questionnaire);
                var filename = Path.Combine(FolderPath, questionnaire.GetType().Name, QuestionnaireFilename);
                if (!Directory.Exists(Path.GetDirectoryName(filename) ?? throw new InvalidOperationException()))
                    Directory.CreateDirectory(Path.GetDirectoryName(filename) ?? throw new InvalidOperationException());

                // The old file is removed first because File.OpenWrite does not truncate, so a
                // shorter text written over a longer one would keep the old tail and break the
                // JSON. File.Delete does not throw when the file is absent.
                File.Delete(filename);
                // Encoding.UTF8.GetBytes adds no byte order mark, so the file holds the bare JSON
                // bytes.
                var ms = new MemoryStream(Encoding.UTF8.GetBytes(serializedText));
                using (var file = File.OpenWrite(filename))
                {
                    await ms.CopyToAsync(file);
                }

                isOk = true;
            }
            catch
            {
                await Task.Delay(200);
            }
            finally
            {
                // Incremented in finally so that both a success and a failure use up an attempt.
                tryCount++;
            }
        }

        // The underlying exception is discarded; callers only get this generic message.
        if (isOk == false) throw new Exception("Error saving form");
    }

    public async Task SaveItem(object item, string name)
    {
        var isOk = false;
        var tryCount = 0;
        // Uses the same three-attempt, delete-then-write scheme as SaveModel, but the file is
        // name.json in the root folder.
        while (tryCount < 3 && isOk == false)
        {
            try
            {
                var serializedText = JsonConvert.SerializeObject(item);
                var filename = Path.Combine(FolderPath, name + ".json");
                if (!Directory.Exists(Path.GetDirectoryName(filename) ?? throw new InvalidOperationException()))
                    Directory.CreateDirectory(Path.GetDirectoryName(filename) ?? throw new InvalidOperationException());

                File.Delete(filename);
                var ms = new MemoryStream(Encoding.UTF8.GetBytes(serializedText));
                using (var file = File.OpenWrite(filename))
                {
                    await ms.CopyToAsync(file);
                }

                isOk = true;
            }
            catch (Exception ex)
            {
                await Task.Delay(200);
            }
            finally
            {
                tryCount++;
            }
        }

        if (isOk == false) throw new Exception("Error saving " + name);
    }

    #region Photos

    public async Task<string[]> GetPhotos(BaseModel questionnaire)
    {
        return await Task.Run(() =>
        {
            var attachmentsFolderPath = Path.Combine(FolderPath, questionnaire.GetType().Name, AttachmentsFolder);
            // Creates the folder on demand so GetFiles never sees a missing directory. As a
            // result, reading photos, including during LoadModel, leaves an empty Attachments
            // folder behind.
            if (!Directory.Exists(attachmentsFolderPath)) Directory.CreateDirectory(attachmentsFolderPath);

            // Returns full paths because the search path is absolute, and LoadModel and
            // DeletePhoto use these paths directly. Subfolders are ignored.
            return Directory.GetFiles(attachmentsFolderPath, "*.*", SearchOption.TopDirectoryOnly);
        });
    }

    public async Task<string> CopyPhoto(BaseModel questionnaire, string imageName, string fileName)
    {
        var attachmentsFolderPath = Path.Combine(FolderPath, questionnaire.GetType().Name, AttachmentsFolder);
        string fullName = Path.Combine(attachmentsFolderPath, fileName);
        if (!Directory.Exists(attachmentsFolderPath)) Directory.CreateDirectory(attachmentsFolderPath);

        // File.Copy is called without overwrite, so an existing file of the same name must be
        // removed first or the copy would throw.
        if (File.Exists(fullName))
        {
            File.Delete(fullName);
        }

        await Task.Run(() => { File.Copy(imageName, fullName); });
        // Returns the path where the attachment now lives, the same form GetPhotos yields.
        return fullName;
    }

    public async Task<string> CopyFile(BaseModel questionnaire, Byte[] data, string fileName)
    {
        var attachmentsFolderPath = Path.Combine(FolderPath, questionnaire.GetType().Name, AttachmentsFolder);
        string fullName = Path.Combine(attachmentsFolderPath, fileName);
        if (!Directory.Exists(attachmentsFolderPath)) Directory.CreateDirectory(attachmentsFolderPath);

        // Deleting first stops OpenWrite from keeping stale bytes when the new data is shorter
        // than the old file.
        if (File.Exists(fullName))
        {
            File.Delete(fullName);
        }
        using (var file = File.OpenWrite(fullName))
        {
            await file.WriteAsync(data, 0, data.Length);
        }
        return fullName;
    }

    public async Task<bool> DeletePhoto(BaseModel questionnaire, string fileName)
    {
        // fileName is the full path from GetPhotos, CopyPhoto or CopyFile. A missing file still
        // counts as success, and any I/O failure gives false instead of throwing.
        return await Task.Run(() =>
        {
            try
            {
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }

                return true;
            }
            catch
            {
                return false;
            }
        });
    }

    #endregion

    public async Task<List<Suburb>> LoadSuburbFile()
    {
        var filePath = Path.Combine(FolderPath, "suburbs.csv");
        // If no file has been saved, the result is an empty list rather than an error.
        if (!File.Exists(filePath)) return new List<Suburb>();

        int rowNum = 0;
        var suburbs = new List<Suburb>();
        var suburbLookup = new Dictionary<string, Suburb>();
        using (var file = File.OpenText(filePath))
        {
            while (!file.EndOfStream)
            {
                string line = await file.ReadLineAsync();
                // rowNum is incremented on every line, so only row 0, the header, is skipped.
                if (rowNum++ > 0) //skip the first line
                {
                    // Each row is read as name,postcode,street, and rows that share name and
                    // postcode merge into one Suburb. For example, "A,1234,X St" and "A,1234,Y St"
                    // give one Suburb A/1234 with Streets [X St, Y St].
                    var parts = line.Split(',');
                    var key = parts[0] + "," + parts[1];
                    // The dictionary does the merging, while the list keeps suburbs in the order
                    // first seen.
                    if (!suburbLookup.TryGetValue(key, out var suburb))
                    {
                        suburb = new Suburb { Name = parts[0], Postcode = parts[1] };
                        suburbs.Add(suburb);
                        suburbLookup[key] = suburb;
                    }

                    suburb.Streets.Add($"{parts[2]}");
                }
            }
        }

        return suburbs;
    }

    public async Task SaveSuburbFile(Stream stream)
    {
        string filePath = Path.Combine(FolderPath, "suburbs.csv");
        // Deletes before OpenWrite so that a smaller new file does not keep bytes from the old
        // one.
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }

        using (var file = File.OpenWrite(filePath))
        {
            await stream.CopyToAsync(file);
        }
    }

    #region Emergency contacts

    public async Task SaveEmergencyContactsFile(Stream stream)
    {
        string filePath = Path.Combine(FolderPath, "contacts.json");
        // Deletes first for the same reason as SaveSuburbFile, because OpenWrite does not
        // truncate.
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }

        using (var file = File.OpenWrite(filePath))
        {
            await stream.CopyToAsync(file);
        }
    }

    public async Task<EmergencyContact[]> LoadEmergencyContactsFile()
    {
        // Fallback list, returned when no contacts file has been saved or when the file cannot be
        // read or parsed.
        EmergencyContact[] defaultValue =
        [
            new EmergencyContact() { Text = "Call 000", Type = "phone", Value = "000" },
            new EmergencyContact() { Text = "13QGov (13 74 68)", Type = "phone", Value = "137468" },
            new EmergencyContact() { Text = "DVConnect", Type = "phone", Value = "1800811811" },
            new EmergencyContact() { Text = "Homeless Hotline", Type = "phone", Value = "1800474753" },
            new EmergencyContact() { Text = "Emergency and temporary housing", Type = "phone", Value = "1800811811" },
            new EmergencyContact() { Text = "Housing help after a disaster", Type = "www", Value = "http://www.hpw.qld.gov.au/aboutus/DisasterManagementServices/Pages/DisasterHousingHelp.aspx" }
        ];

        string filePath = Path.Combine(FolderPath, "contacts.json");
        if (!File.Exists(filePath))
            return defaultValue;
        try
        {
            using (var file = File.OpenText(filePath))
            {
                var text = await file.ReadToEndAsync();
                // A file that parses replaces the defaults entirely; the two are never merged.
                return JsonConvert.DeserializeObject<EmergencyContact[]>(text);
            }
        }
        catch
        {
            return defaultValue;
        }
    }

    #endregion
}
