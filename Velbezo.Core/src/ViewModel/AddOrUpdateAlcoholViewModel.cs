/*
 * A view model for a form that adds a new alcohol or edits or deletes an existing one. Prepare
 * chooses the mode from whether a model is passed, loads the list of alcohol types and fills the
 * fields. Popup commands then change the name and content text. ContinueCommand checks those
 * fields and saves a new entity or updates the stored one. After a successful save or delete, it
 * publishes a RefreshManageAlcoholMessage and closes the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velbezo.Core.Model;
using Velbezo.Data.Enums;
using Velbezo.Data.Repository;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Navigation;

namespace Velbezo.Core.ViewModel
{
    public class AddOrUpdateAlcoholViewModel : BaseViewModel, MvvmCross.ViewModels.IMvxViewModel<CustomAlcoholModel>
    {
        private readonly IAlcoholTypeRepository _alcoholTypeRepository;
        private readonly IAlcoholRepository _alcoholRepository;
        /// <summary>
        /// Set only in edit mode; in add mode it stays Guid.Empty, and Delete and the Edit branch
        /// both look the entity up by it.
        /// </summary>
        private Guid alcoholId;
        /// <summary>
        /// Set by Prepare to Add or Edit, and used by ContinueCommand to choose between creating
        /// and updating.
        /// </summary>
        private MessageAction action;

        public List<Data.Entity.AlcoholTypeEntity> AlcoholTypes { get; set; }
        public Data.Entity.AlcoholTypeEntity SelectedAlcoholType { get; set; }
        /// <summary>
        /// When the view is finishing, ViewDestroy cancels this source if it has not already
        /// completed.
        /// </summary>
        public System.Threading.Tasks.TaskCompletionSource<object> CloseCompletionSource { get; set; }
        #region Constructor
        public AddOrUpdateAlcoholViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService,
            IAlcoholTypeRepository alcoholTypeRepository,
            IAlcoholRepository alcoholRepository) : base(logProvider, navigationService)
        {
            _alcoholTypeRepository = alcoholTypeRepository;
            _alcoholRepository = alcoholRepository;
        }

        public void Prepare(CustomAlcoholModel parameter)
        {
            // The loading runs on a background thread and Prepare waits for it, so AlcoholTypes and
            // the fields are set before the view and its commands can read them.
            Task.Run(async () =>
            {
                AlcoholTypes = new List<Data.Entity.AlcoholTypeEntity>();
                AlcoholTypes.AddRange((await _alcoholTypeRepository.GetAll()).OrderBy(x => x.Name));
                // The list is sorted by the stored Name before the names are replaced with
                // translations, so the picker order follows the stored names rather than the
                // translated text.
                AlcoholTypes.ForEach(x => x.Name = GetAlcoholTypeName(x.AlcoholType));
                if (parameter == null)
                {
                    action = MessageAction.Add;
                    // In add mode the first type in that order is preselected; this throws if the
                    // repository returns no types.
                    SelectedAlcoholType = AlcoholTypes.First();
                    AlcoholContentText = NewAlcoholNameText = string.Empty;
                }
                else
                {
                    alcoholId = parameter.Id;
                    // FirstOrDefault leaves the selection null if no loaded type matches the
                    // model's type.
                    SelectedAlcoholType = AlcoholTypes.FirstOrDefault(x => x.AlcoholType == parameter.AlcoholType);
                    NewAlcoholNameText = parameter.Name;
                    // A content of "40" is shown as "40 %"; the commands strip the "%" again
                    // before parsing.
                    AlcoholContentText = parameter.ContentText + " %";
                    action = MessageAction.Edit;
                    // The delete button is shown only in edit mode, because only then is alcoholId
                    // set.
                    IsDeleteButtonVisible = true;
                }
            }).Wait();
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing && this.CloseCompletionSource != null &&
                !this.CloseCompletionSource.Task.IsCompleted && !this.CloseCompletionSource.Task.IsFaulted)
                this.CloseCompletionSource?.TrySetCanceled();

            base.ViewDestroy(viewFinishing);
        }

        /// <summary>
        /// Maps the enum to its translated label; any value other than the three handled ones is
        /// shown as "-".
        /// </summary>
        private string GetAlcoholTypeName(AlcoholType alcoholType)
        {
            switch (alcoholType)
            {
                case AlcoholType.Beer:
                    return GetTranslation(LanguageKey.Beer);
                case AlcoholType.Wine:
                    return GetTranslation(LanguageKey.Wine);
                case AlcoholType.StrongAlcohol:
                    return GetTranslation(LanguageKey.StrongAlcohols);
                default:
                    return "-";
            }
        }
        #endregion

        #region Commands
        private IMvxAsyncCommand _selectNameCommand;
        public IMvxAsyncCommand SelectNameCommand
        {
            get
            {
                return _selectNameCommand ?? (_selectNameCommand = new MvxAsyncCommand(async () =>
                {
                    await ProcessIsBusy(() =>
                    {
                        // The current name is passed to the popup, and the callback runs when the
                        // user saves.
                        popupService.ShowInputPopup(GetTranslation(LanguageKey.AlcoholName),
                            GetTranslation(LanguageKey.InputTheAlcoholName),
                            GetTranslation(LanguageKey.Save),
                            () =>
                            {
                                // A name that is empty after trimming raises a toast and leaves
                                // the old name unchanged.
                                var text = popupService.InputText_1.Trim();
                                if (string.IsNullOrEmpty(text))
                                {
                                    ShowToast(LanguageKey.FillInAllFields);
                                    return;
                                }

                                NewAlcoholNameText = text;
                                // The shared input buffer is cleared after it is accepted.
                                popupService.InputText_1 = string.Empty;
                            }, InputType.Text, NewAlcoholNameText);
                    });
                }));
            }
        }

        private IMvxAsyncCommand _selectAlcoholContentCommand;
        public IMvxAsyncCommand SelectAlcoholContentCommand
        {
            get
            {
                return _selectAlcoholContentCommand ?? (_selectAlcoholContentCommand = new MvxAsyncCommand(async () =>
                {
                    await ProcessIsBusy(() =>
                    {
                        popupService.ShowInputPopup(GetTranslation(LanguageKey.AlcoholContent),
                            GetTranslation(LanguageKey.InputTheAlcoholContent),
                            GetTranslation(LanguageKey.Save),
                            () =>
                            {
                                // AllowDecimalPoint with the invariant culture accepts only digits
                                // and a '.', with no sign or thousands separator; other text is
                                // refused, so ContinueCommand only ever parses readable content.
                                if (!double.TryParse(popupService.InputText_1.Trim().ToDoubleString(), System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out var parsedInputText))
                                {
                                    ShowToast(LanguageKey.IncorrectDataEntered);
                                    return;
                                }

                                // For example, "100" is accepted and "100.5" is refused with a
                                // toast that ends in "100%".
                                if (parsedInputText > 100)
                                {
                                    ShowToast(GetTranslation(LanguageKey.TheMaximumAlcoholContentIs) + " 100%");
                                    return;
                                }

                                // The normalised input is stored as typed, not the parsed number.
                                AlcoholContentText = popupService.InputText_1.Trim().ToDoubleString() + " %";
                                popupService.InputText_1 = string.Empty;
                            }, InputType.Decimal, AlcoholContentText.Replace("%", string.Empty).Trim());
                    });
                }));
            }
        }

        private IMvxAsyncCommand _continueCommand;
        public IMvxAsyncCommand ContinueCommand
        {
            get
            {
                return _continueCommand ?? (_continueCommand = new MvxAsyncCommand(async () =>
                {
                    await ProcessIsBusy(async () =>
                    {
                        // Removes the display suffix, so "12.5 %" gives "12.5"; a value set as
                        // empty in add mode stays empty and fails the check below.
                        var content = AlcoholContentText.Replace("%", string.Empty).Trim();

                        if (string.IsNullOrEmpty(NewAlcoholNameText))
                        {
                            ShowToast(LanguageKey.FillInAllFields);
                            return;
                        }

                        if (string.IsNullOrEmpty(content))
                        {
                            ShowToast(LanguageKey.FillInAllFields);
                            return;
                        }

                        // The content popup stores only text that parses. double.Parse and
                        // TryParse below use the same style and culture, so a value that passes
                        // here parses to the same number.
                        if (double.Parse(content, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture) > 100)
                        {
                            ShowToast(LanguageKey.TheMaximumAlcoholContentIs);
                            return;
                        }

                        // This reads the same text that passed the limit check, so for "12.5"
                        // parsedContent is 12.5.
                        double.TryParse(content, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out var parsedContent);

                        Data.Entity.AlcoholEntity alcohol;

                        switch (action)
                        {
                            case MessageAction.Add:
                                // Add mode creates a fresh Guid and copies the id, icon and enum
                                // value from the selected type; the final flag is always true
                                // here.
                                alcohol = new Data.Entity.AlcoholEntity(Guid.NewGuid(), SelectedAlcoholType.Id, NewAlcoholNameText, parsedContent, SelectedAlcoholType.Icon, SelectedAlcoholType.AlcoholType, true);

                                // If saving fails, a toast is shown and the view stays open with
                                // its fields unchanged.
                                if (!await _alcoholRepository.Add(alcohol))
                                {
                                    ShowToast(GetTranslation(LanguageKey.Error));
                                    return;
                                }

                                analyticsService.LogEvent($"NEW ALCOHOL", "NewAlcohol", $"Type: {alcohol.AlcoholType}, Name: {alcohol.Name}, Content: {alcohol.AlcoholContent}");
                                messenger.Publish(new RefreshManageAlcoholMessage(this, MessageAction.Add, alcohol));
                                await NavigationService.Close(this);
                                break;

                            case MessageAction.Edit:
                                // Edit mode loads the stored entity and overwrites only the type,
                                // name, content and icon fields, so other stored data is kept.
                                alcohol = await _alcoholRepository.Get(alcoholId);
                                alcohol.AlcoholTypeId = SelectedAlcoholType.Id;
                                alcohol.Name = NewAlcoholNameText;
                                alcohol.AlcoholContent = parsedContent;
                                alcohol.AlcoholType = SelectedAlcoholType.AlcoholType;
                                alcohol.Icon = SelectedAlcoholType.Icon;

                                if (!await _alcoholRepository.Update(alcohol))
                                {
                                    ShowToast(GetTranslation(LanguageKey.Error));
                                    return;
                                }

                                analyticsService.LogEvent($"UPDATE ALCOHOL", "EditAlcohol", $"Type: {alcohol.AlcoholType}, Name: {alcohol.Name}, Content: {alcohol.AlcoholContent}");
                                // The refresh message is published before the view closes, and
                                // only after the update succeeds.
                                messenger.Publish(new RefreshManageAlcoholMessage(this, MessageAction.Edit, alcohol));
                                await NavigationService.Close(this);
                                break;
                        }
                    });
                }));
            }
        }

        private IMvxAsyncCommand _deleteCommand;
        public IMvxAsyncCommand DeleteCommand
        {
            get
            {
                return _deleteCommand ?? (_deleteCommand = new MvxAsyncCommand(async () =>
                {
                    await ProcessIsBusy(async () =>
                    {
                        // The entity is fetched before the delete so that the published message
                        // can still carry its data.
                        var alcohol = await _alcoholRepository.Get(alcoholId);
                        // If the delete fails, a toast is shown and nothing is published or
                        // closed.
                        if (!await _alcoholRepository.Delete(alcoholId))
                        {
                            ShowToast(GetTranslation(LanguageKey.Error));
                            return;
                        }

                        messenger.Publish(new RefreshManageAlcoholMessage(this, MessageAction.Delete, alcohol));
                        await NavigationService.Close(this);
                    });
                }));
            }
        }
        #endregion

        #region Views
        private string _alcoholTypeText;
        public string AlcoholTypeText
        {
            get { return _alcoholTypeText; }
            set { SetProperty(ref _alcoholTypeText, value); }
        }

        private string _newAlcoholNameText;
        /// <summary>
        /// The three text properties use SetProperty, which notifies bound views when the value
        /// changes.
        /// </summary>
        public string NewAlcoholNameText
        {
            get { return _newAlcoholNameText; }
            set { SetProperty(ref _newAlcoholNameText, value); }
        }

        private string _alcoholContentText;
        public string AlcoholContentText
        {
            get { return _alcoholContentText; }
            set { SetProperty(ref _alcoholContentText, value); }
        }

        private bool _isDeleteButtonVisible;
        public bool IsDeleteButtonVisible
        {
            get { return _isDeleteButtonVisible; }
            set { SetProperty(ref _isDeleteButtonVisible, value); }
        }
        #endregion
    }
}
