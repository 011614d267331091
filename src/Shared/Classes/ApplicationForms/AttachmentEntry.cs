/*
 * Form entry holding a list of attachments and the command that adds one; each setter raises
 * OnPropertyChanged from the base only when the new value differs.
 */
using System.Collections;

namespace PublicHousingApp.Shared.Classes.ApplicationForms
{
    public class AttachmentEntry : EntryBase
    {
        IList _Attachments;
        public IList Attachments
        {
            get => _Attachments;
            set
            {
                // Static Equals handles null on either side, so assigning null over null raises no
                // notification.
                if (Equals(_Attachments, value))
                    return;
                _Attachments = value;
                OnPropertyChanged(nameof(Attachments));
            }
        }

        Command _AddAttachmentCommand;
        public Command AddAttachmentCommand
        {
            get => _AddAttachmentCommand;
            set
            {
                if (Equals(_AddAttachmentCommand, value))
                    return;
                _AddAttachmentCommand = value;
                OnPropertyChanged(nameof(AddAttachmentCommand));
            }
        }

    }
}
