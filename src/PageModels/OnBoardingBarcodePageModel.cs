/*
 * View model for an onboarding carousel. The constructor fills IntroScreens with three screens,
 * each holding a title, a description and an image name. NextCommand advances Position by one, and
 * Position's setter announces changes to both NextCommand and Position. CloseCommand pops the
 * page, passing true as return data. IsNextAvailable, IsFinishAvailable and ButtonText are plain
 * notifying properties with defaults false, true and "Next"; nothing in this class assigns them
 * after construction.
 */
using System.Collections.ObjectModel;
using Controls.UserDialogs.Maui;
using Microsoft.Maui.Controls;
using PublicHousingApp.Classes;
using PublicHousingApp.Services;
using PublicHousingApp.Shared.Models;
using System;
using Microsoft.Maui.Graphics.Text;
using Newtonsoft.Json;
using PublicHousingApp.Data;
using VersionTracking = Microsoft.Maui.ApplicationModel.VersionTracking;

namespace PublicHousingApp.PageModels
{
    public class OnBoardingBarcodePageModel : BasePageModel
    {
        private bool _isNextAvailable;
        /// <summary>
        /// Starts true, so the finish option is offered from the first screen.
        /// </summary>
        private bool _isFinishAvailable = true;
        private string _buttonText = "Next";
        private int _position;
        private ObservableCollection<IntroScreenModel> _introScreens = new ObservableCollection<IntroScreenModel>();

        public OnBoardingBarcodePageModel(IAnalyticsService analyticsService) : base(analyticsService)
        {
            IntroScreens.Add(
                new IntroScreenModel
                {
                    IntroTitle = "Welcome",
                    IntroDescription = "Use our App to check your rental balance, keep the department up to date with your tenancy and more",
                    IntroImage = "order"
                });

            IntroScreens.Add(
                new IntroScreenModel
                {
                    IntroTitle = "Cooking Safe Food",
                    IntroDescription = "We are maintain safty and we keep clean while making food",
                    IntroImage = "cooking"
                });

            IntroScreens.Add(new IntroScreenModel
            {
                IntroTitle = "Quick Delivery",
                IntroDescription = "Orders your favorite meals will be immediately deliver.",
                IntroImage = "delivery"
            });
        }

        public Command CloseCommand => new Command(async () =>
        {
            await CoreMethods.PopPageModel(true);
        });

        /// <summary>
        /// Each execution adds one to Position; the command itself does not compare against
        /// IntroScreens.Count.
        /// </summary>
        public Command NextCommand => new Command(() =>
        {
            Position++;
        });

        public bool IsNextAvailable
        {
            get { return _isNextAvailable; }
            set
            {
                if (_isNextAvailable == value)
                    return;

                _isNextAvailable = value;
                RaisePropertyChanged(nameof(IsNextAvailable));
            }
        }

        public bool IsFinishAvailable
        {
            get { return _isFinishAvailable; }
            set
            {
                if (_isFinishAvailable == value)
                    return;

                _isFinishAvailable = value;
                RaisePropertyChanged(nameof(IsFinishAvailable));
            }
        }

        public string ButtonText
        {
            get => _buttonText;
            set
            {
                if (string.Equals(_buttonText, value, StringComparison.Ordinal)) return;

                _buttonText = value;
                RaisePropertyChanged(nameof(ButtonText));
            }
        }

        public int Position
        {
            get { return _position; }
            set
            {
                if (_position == value) return;

                _position = value;
                // Raising NextCommand makes bindings read the property again, and because its
                // getter builds a new Command each time they receive a fresh instance.
                RaisePropertyChanged(nameof(NextCommand));
                RaisePropertyChanged(nameof(Position));
            }
        }

        public ObservableCollection<IntroScreenModel> IntroScreens
        {
            get { return _introScreens; }
            set
            {
                // Replacing the collection notifies bindings, whereas Add calls like those in the
                // constructor rely on ObservableCollection's own change events.
                if (Equals(_introScreens, value)) return;

                _introScreens = value;
                RaisePropertyChanged(nameof(IntroScreens));
            }
        }

        /// <summary>
        /// Left null, unlike the other page models that start with a fixed title.
        /// </summary>
        private string _pageTitle;

        public override string PageTitle
        {
            get => _pageTitle;
            set
            {
                if (string.Equals(_pageTitle, value, StringComparison.Ordinal)) return;

                _pageTitle = value;
                RaisePropertyChanged(nameof(PageTitle));
            }
        }
    }
}
