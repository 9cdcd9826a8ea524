/*
 * Backs a screen that lists custom alcohols from the repository, filtered by the chosen types and
 * sorted by name. SetAlcohols rebuilds the whole Alcohols collection on every change instead of
 * editing it in place. Messenger subscriptions made in ViewCreated and removed in ViewDestroy
 * drive reloads, deletions and edits. A deletion records the removed item in deletedAlcohol, so
 * RestoreRemovedItem can add it back, and raises DeleteAlcoholEvent with the item's name. Editing
 * first goes through TryShowAd: when no ad is shown, Continue runs at once; otherwise it is left
 * to a later call of the public Continue, which reads selectedProcess and selectedAlcoholModel.
 */
using Velbezo.Core.Model;
using Velbezo.Core.Service;
using Velbezo.Data.Entity;
using Velbezo.Data.Enums;
using Velbezo.Data.Repository;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velbezo.Core.ViewModel
{
    public class ManageAlcoholsViewModel : BaseInterstitialAdViewModel
    {
        private List<CheckBoxModel> filters;
        /// <summary>
        /// Static, so the type filter outlives any one view model instance in the process; it
        /// starts with all three types selected.
        /// </summary>
        private static List<AlcoholType> selectedAlcoholTypes = new List<AlcoholType> { AlcoholType.Beer, AlcoholType.Wine, AlcoholType.StrongAlcohol };

        private MvxObservableCollection<CustomAlcoholModel> _alcohols;

        public MvxObservableCollection<CustomAlcoholModel> Alcohols
        {
            get => _alcohols;
            set => SetProperty(ref _alcohols, value);
        }

        public EventHandler DeleteAlcoholEvent { get; set; }

        private readonly IAlcoholRepository _alcoholRepository;
        private MvxSubscriptionToken refreshAlcoholMessageToken;
        private MvxSubscriptionToken editAlcoholMessageToken;
        private MvxSubscriptionToken deleteItemMessageToken;
        /// <summary>
        /// Holds the last deleted item and its index from before the reload; each deletion
        /// overwrites it, so only the most recent one can be restored.
        /// </summary>
        private KeyValuePair<CustomAlcoholModel, int> deletedAlcohol;

        private CustomAlcoholModel selectedAlcoholModel;

        public ManageAlcoholsViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService, IAlcoholRepository alcoholRepository) : base(logProvider, navigationService)
        {
            _alcoholRepository = alcoholRepository;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // Filters are built from the static selection, so a reopened screen shows the types
            // chosen last time.
            filters = GetDefaultFilterSettings();
            SetAlcohols();
        }

        public override void ViewCreated()
        {
            base.ViewCreated();
            // The returned token is kept in a field because ViewDestroy needs it to unsubscribe.
            refreshAlcoholMessageToken = messenger.Subscribe<RefreshManageAlcoholMessage>(async (message) =>
            {
                if (message.MessageAction == MessageAction.Delete)
                {
                    // Looked up before the reload, because once SetAlcohols runs the deleted item
                    // is no longer in Alcohols and its index would be -1.
                    var alcohol = Alcohols.FirstOrDefault(x => x.Id == message.Alcohol.Id);
                    deletedAlcohol = new KeyValuePair<CustomAlcoholModel, int>(alcohol, Alcohols.IndexOf(alcohol));

                    await SetAlcohols();
                    // The sender passed to the event is the deleted item's name, not the view
                    // model; handlers must cast it to read it.
                    DeleteAlcoholEvent?.Invoke(alcohol.Name, EventArgs.Empty);
                }
                else
                {
                    await SetAlcohols();
                }
            });
            deleteItemMessageToken = messenger.Subscribe<DeleteItemMessage>(async (message) =>
            {
                // Only messages sent by a DeletableItem are handled. The repository delete runs
                // first, and the list changes only if it reports success.
                if (message.Sender is DeletableItem)
                {
                    if (await _alcoholRepository.Delete(message.Id))
                    {
                        var alcohol = Alcohols.FirstOrDefault(x => x.Id == message.Id);
                        deletedAlcohol = new KeyValuePair<CustomAlcoholModel, int>(alcohol, Alcohols.IndexOf(alcohol));

                        SetAlcohols();
                        DeleteAlcoholEvent?.Invoke(alcohol.Name, EventArgs.Empty);
                    }
                    else
                    {
                        // When the delete fails, a translated error toast is shown and the list
                        // and deletedAlcohol stay as they were.
                        ShowToast(GetTranslation(LanguageKey.Error));
                    }
                }
            });
            editAlcoholMessageToken = messenger.Subscribe<EditAlcoholMessage>(async (message) =>
            {
                await EditAlcohol(message.Alcohol);
            });
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            messenger.Unsubscribe<RefreshManageAlcoholMessage>(refreshAlcoholMessageToken);
            messenger.Unsubscribe<DeleteItemMessage>(deleteItemMessageToken);
            messenger.Unsubscribe<EditAlcoholMessage>(editAlcoholMessageToken);
            base.ViewDestroy(viewFinishing);
        }

        public async Task RestoreRemovedItem()
        {
            // The entity is rebuilt from the saved model with the same Id, so the restored row
            // matches the one removed; SetAlcohols then re-sorts it by name.
            await _alcoholRepository.Add(new AlcoholEntity(deletedAlcohol.Key.Id, deletedAlcohol.Key.AlcoholTypeId, deletedAlcohol.Key.Name, deletedAlcohol.Key.AlcoholContent, deletedAlcohol.Key.Icon, deletedAlcohol.Key.AlcoholType, true));
            SetAlcohols();
        }

        public async Task AddAlcohol()
        {
            await ProcessIsBusy(async () =>
            {
                // No parameter is passed, which opens the add/update screen for a new alcohol.
                await NavigationService.Navigate<AddOrUpdateAlcoholViewModel, CustomAlcoholModel>();
            }, 50);
        }

        public async Task Continue()
        {
            await ProcessIsBusy(async () =>
            {
                // Only the "EditAlcohol" process navigates. Clearing the field afterwards means a
                // second call does nothing: after EditAlcohol sets it and an ad is shown, the
                // first Continue opens the editor and any later call is a no-op.
                if (selectedProcess == "EditAlcohol")
                {
                    await NavigationService.Navigate<AddOrUpdateAlcoholViewModel, CustomAlcoholModel>(selectedAlcoholModel);
                }

                selectedProcess = String.Empty;
            }, 50);
        }

        private async Task EditAlcohol(CustomAlcoholModel alcoholModel)
        {
            selectedAlcoholModel = alcoholModel;
            selectedProcess = "EditAlcohol";

            // True means the ad event was raised and navigation waits for a later Continue; false
            // means the editor opens at once.
            if (!TryShowAd())
            {
                await Continue();
            }
        }

        public void FilterList()
        {
            try
            {
                popupService.ShowCheckBoxPopup(GetTranslation(LanguageKey.Filter), filters, new Action(() =>
                {
                    // On confirm, the selection becomes exactly the checked types: with only Beer
                    // and Wine checked, strong-alcohol items disappear after the reload. The
                    // second action rebuilds filters from the last applied selection, dropping
                    // checkbox changes that were never confirmed.
                    selectedAlcoholTypes = filters.Where(x => x.IsChecked).Select(x => (AlcoholType)x.EnumValue).ToList();
                    SetAlcohols();
                }), new Action(() =>
                {
                    filters = GetDefaultFilterSettings();
                }));
            }
            catch (Exception e)
            {
                analyticsService.LogError(e.Message);
            }
        }

        protected bool TryShowAd()
        {
            // An ad needs both a screen-appearance count above 2 and at least two minutes since
            // the last interstitial. If the last one was shown at time T, a check at T+1m59s
            // compares greater than zero and returns false; a check at exactly T+2m compares equal
            // and shows the ad.
            if (SettingsService.ManageAlcoholsViewAppearedCount > 2)
            {
                if (DateTime.Compare(SettingsService.LastInterstitialDisplayDate.AddMinutes(2), DateTime.UtcNow) <= 0)
                {
                    ShowAdEvent?.Invoke(null, EventArgs.Empty);
                    return true;
                }
            }
            return false;
        }

        private async Task SetAlcohols()
        {
            // Every entity is loaded and wrapped first, and the type filter is applied in memory
            // afterwards.
            List<CustomAlcoholModel> alcohols = (await _alcoholRepository.GetAll(true)).Select(x => new CustomAlcoholModel(x, messenger)).ToList();
            Alcohols = new MvxObservableCollection<CustomAlcoholModel>(alcohols.Where(x => selectedAlcoholTypes.Contains(x.AlcoholType)).OrderBy(x => x.Name));
            // This is also true when items exist but every one of them is filtered out.
            IsEmptyListVisible = Alcohols.Count == 0;
        }

        private List<CheckBoxModel> GetDefaultFilterSettings()
        {
            // Each checkbox starts checked according to the current static selection, and its
            // EnumValue is the type that FilterList casts back when the filter is applied.
            return new List<CheckBoxModel>()
            {
                new CheckBoxModel(GetTranslation(LanguageKey.Beer), (int)AlcoholType.Beer, selectedAlcoholTypes.Contains(AlcoholType.Beer)),
                new CheckBoxModel(GetTranslation(LanguageKey.StrongAlcohols), (int)AlcoholType.StrongAlcohol, selectedAlcoholTypes.Contains(AlcoholType.StrongAlcohol)),
                new CheckBoxModel(GetTranslation(LanguageKey.Wine), (int)AlcoholType.Wine, selectedAlcoholTypes.Contains(AlcoholType.Wine))
            };
        }
    }
}
