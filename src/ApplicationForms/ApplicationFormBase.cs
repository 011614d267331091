using Microsoft.Maui.Storage;
using System.Runtime;
using PublicHousingApp.Services;
using Controls.UserDialogs.Maui;
using PublicHousingApp.Models;
using PublicHousingApp.Validation;
using DebugEx = System.Diagnostics.Debug;
using PublicHousingApp.Utilities;

namespace PublicHousingApp.ApplicationForms
{
    public class ApplicationFormBase
    {
        private const int megaByte = 1048576;

        public static async Task TakePhotoCommand(BaseModel model, IAnalyticsService analytics, IUserDialogs dialogs, IFileService fileService)
        {
            analytics.TrackEvent("TakePhoto", "Open");

            try
            {
                var photo = await MediaPicker.CapturePhotoAsync();

                if (photo == null)
                {
                    analytics.TrackEvent("TakePhoto", "Cancel");
                    return;
                }

                analytics.TrackEvent("TakePhoto", "PhotoSelected");

                var photoFileInfo = await LoadPhotoAsync(photo);

                var totalSize = model.Attachments.Sum(a => a.FileSize.Value) + photoFileInfo.Length;

                if (totalSize > 10 * megaByte)
                {
                    await WaitForMediaPickerToClose();

                    await dialogs.AlertAsync($"Total size of all attachments must be less than 10 MB\nThis file is {(photoFileInfo.Length / (float)megaByte):F1}MB and the total (including this file) is {((float)totalSize / megaByte):F1}MB.");
                    analytics.TrackEvent("TakePhoto", "Photo(s)TooBig");
                    await fileService.DeletePhoto(model, photoFileInfo.FullName);
                    return;
                }

                var fileName = await fileService.CopyPhoto(model, photoFileInfo.FullName, Path.GetFileName(photoFileInfo.FullName));
                model.Attachments.Add(new ValidatableFile
                {
                    FileName = fileName,
                    FileSize = new ValidatableObject<long> { Value = photoFileInfo.Length }
                });
                await fileService.DeletePhoto(model, photoFileInfo.FullName);
            }
            catch (FeatureNotSupportedException)
            {
                analytics.TrackEvent("NoCamera");
                await dialogs.AlertAsync("No Camera", "No camera available.", "OK");
            }
            catch (PermissionException)
            {
            }
            catch (Exception)
            {
            }
        }

        private static async Task<FileInfo> LoadPhotoAsync(FileResult photo)
        {
            if (photo == null)
            {
                return null;
            }

            var newFile = Path.Combine(FileSystem.CacheDirectory, photo.FileName);

            using (var stream = await photo.OpenReadAsync())
            using (var newStream = File.OpenWrite(newFile))
            {

                if (stream.Length < 2 * megaByte)
                {
                    await stream.CopyToAsync(newStream);
                }
                else
                {
                    using (var ms = new MemoryStream())
                    {
                        stream.CopyTo(ms);

                        var bytes = ms.ToArray();

                        bytes = ImageResizer.ResizeImage(bytes, 2048, 2048);

                        await newStream.WriteAsync(bytes);
                    }
                }
            }

            return new FileInfo(newFile);
        }

        private static async Task WaitForMediaPickerToClose()
        {

#if ANDROID
            while (IsMediaPickerOpen())
            {
                await Task.Delay(10);
            }
#endif
        }

        public static async Task ChoosePhotoCommand(BaseModel model, IAnalyticsService analytics, IUserDialogs dialogs, IFileService fileService)
        {
            analytics.TrackEvent("ChoosePhoto", "Open");

            try
            {
                var photo = await MediaPicker.PickPhotoAsync();

                if (photo == null)
                {
                    analytics.TrackEvent("ChoosePhoto", "Cancel");
                    return;
                }

                analytics.TrackEvent("ChoosePhoto", "PhotoChosen");

                var photoFileInfo = await LoadPhotoAsync(photo);

                var totalSize = model.Attachments.Sum(a => a.FileSize.Value) + photoFileInfo.Length;

                if (totalSize > 10 * megaByte)
                {
                    await WaitForMediaPickerToClose();

                    await dialogs.AlertAsync($"Total size of all attachments must be less than 10 MB\nThis file is {(photoFileInfo.Length / (float)megaByte):F1}MB and the total (including this file) is {((float)totalSize / megaByte):F1}MB.");
                    analytics.TrackEvent("ChoosePhoto", "Photo(s)TooBig");
                    await fileService.DeletePhoto(model, photoFileInfo.FullName);
                    return;
                }

                var fileName = await fileService.CopyPhoto(model, photoFileInfo.FullName, Path.GetFileName(photoFileInfo.FullName));
                model.Attachments.Add(new ValidatableFile
                {
                    FileName = fileName,
                    FileSize = new ValidatableObject<long> { Value = photoFileInfo.Length },
                });
                await fileService.DeletePhoto(model, photoFileInfo.FullName);
            }
            catch (FeatureNotSupportedException)
            {
                analytics.TrackEvent("NoPhotoPicker");
                await dialogs.AlertAsync("Not supported", "Photo select is not supported.", "OK");
            }
            catch (PermissionException)
            {
            }
            catch (Exception)
            {
            }
        }

        public static async Task ChooseDocumentCommand(BaseModel model, IAnalyticsService analytics, IUserDialogs dialogs, IFileService fileService)
        {
            analytics.TrackEvent("ChooseDocument", "Open");

            var file = await FilePicker.PickAsync();

            if (file == null)
            {
                analytics.TrackEvent("ChooseDocument", "Cancelled");
                return;
            }

            var dataArray = Array.Empty<byte>();

            using (var stream = await file.OpenReadAsync())
            {

                dataArray = new byte[stream.Length];
                stream.ReadExactly(dataArray, 0, dataArray.Length);
            }

            if (dataArray.Length > 10 * megaByte)
            {
                await dialogs.AlertAsync($"Size of attachment must be less than 10 MB\nThis file is {(dataArray.Length / (float)megaByte):F1}MB.");
                return;
            }

            analytics.TrackEvent("ChooseDocument", "PhotoChosen");

            var totalSize = model.Attachments.Sum(a => a.FileSize.Value) + dataArray.Length;

            if (totalSize > 10 * megaByte)
            {
                await dialogs.AlertAsync($"Total size of all attachments must be less than 10 MB\nThis file is {(dataArray.Length / (float)megaByte):F1}MB and the total (including this file) is {(totalSize / (float)megaByte):F1}MB.");
                analytics.TrackEvent("ChooseDocument", "Document(s)TooBig");
                return;
            }

            var fileName = await fileService.CopyFile(model, dataArray, Path.GetFileName(file.FileName));
            model.Attachments.Add(new ValidatableFile
            {
                FileName = fileName,
                FileSize = new ValidatableObject<long> { Value = dataArray.Length },

            });
            await fileService.DeletePhoto(model, file.FileName);
        }

#if ANDROID
        internal static bool IsMediaPickerOpen()
        {
            return Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.GetType().Name == "IntermediateActivity";
        }
#endif
    }
}
