/*
 * Shows the drink entries handed in by Prepare and keeps that list in step with edits and
 * deletions made on SelectAlcoholViewModel. Prepare keeps the given list and builds the bound
 * observable collection from it. ViewCreated subscribes to the update and delete messages, and
 * ViewDestroy removes both subscriptions. Tapping a row opens the editor for the entry with that
 * Id, and the editor reports back through those messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbezo.Core.Model;
using Velbezo.Data.Enums;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Velbezo.Core.ViewModel
{
    public class SelectedAlcoholsViewModel : BaseViewModel, IMvxViewModel<List<AlcoholModel>>
    {
        #region Fields
        /// <summary>
        /// The list given to Prepare. Rows are looked up here when the editor opens, while
        /// deletions change only SelectedAlcohols.
        /// </summary>
        private List<AlcoholModel> selectedAlcohols;
        private MvxSubscriptionToken updateSelectedAlcoholMessageToken;
        private MvxSubscriptionToken deleteItemMessageToken;
        #endregion Fields

        public SelectedAlcoholsViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
        }

        public void Prepare(List<AlcoholModel> parameter)
        {
            selectedAlcohols = parameter;
            SelectedAlcohols = new MvxObservableCollection<AlcoholModel>(parameter);
            IsEmptyListVisible = !SelectedAlcohols.Any();
        }

        public override void ViewCreated()
        {
            base.ViewCreated();
            // Copies every field of the edited model onto the row with the same Id, changing that
            // instance in place instead of replacing it. When no row has that Id, an error toast
            // is shown.
            updateSelectedAlcoholMessageToken = messenger.Subscribe<UpdateSelectedAlcoholMessage>(message =>
          {
              var selectedAlcohol = SelectedAlcohols.FirstOrDefault(x => x.Id == message.Alcohol.Id);
              if (selectedAlcohol != null)
              {
                  selectedAlcohol.Name = message.Alcohol.Name;
                  selectedAlcohol.AlcoholContent = message.Alcohol.AlcoholContent;
                  selectedAlcohol.ContentText = message.Alcohol.ContentText;
                  selectedAlcohol.AmountInMl = message.Alcohol.AmountInMl;
                  selectedAlcohol.AmountInCl = message.Alcohol.AmountInCl;
                  selectedAlcohol.AmountInOzUs = message.Alcohol.AmountInOzUs;
                  selectedAlcohol.AmountInOzUk = message.Alcohol.AmountInOzUk;
                  selectedAlcohol.AmountText = message.Alcohol.AmountText;
                  selectedAlcohol.AlcoholType = message.Alcohol.AlcoholType;
                  selectedAlcohol.AlcoholTypeId = message.Alcohol.AlcoholTypeId;
                  selectedAlcohol.Icon = message.Alcohol.Icon;
                  selectedAlcohol.Id = message.Alcohol.Id;
              }
              else
              {
                  ShowToast(GetTranslation(LanguageKey.Error), false);
              }
          }, MvxReference.Strong);

            deleteItemMessageToken = messenger.Subscribe<DeleteItemMessage>(message =>
            {
                // For an unknown Id, FirstOrDefault returns null, and Remove(null) leaves the
                // collection unchanged.
                SelectedAlcohols.Remove(SelectedAlcohols.FirstOrDefault(x => x.Id == message.Id));
                IsEmptyListVisible = !SelectedAlcohols.Any();
            }, MvxReference.Strong);
        }

        /// <summary>
        /// Clears only the bound collection and tells other screens through ClearAlcoholsMessage;
        /// the list from Prepare keeps its items.
        /// </summary>
        public void DeleteAll()
        {
            SelectedAlcohols.Clear();
            IsEmptyListVisible = true;
            messenger.Publish(new ClearAlcoholsMessage(this));
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            messenger.Unsubscribe<UpdateSelectedAlcoholMessage>(updateSelectedAlcoholMessageToken);
            messenger.Unsubscribe<DeleteItemMessage>(deleteItemMessageToken);
            base.ViewDestroy(viewFinishing);
        }

        #region Commands
        private IMvxAsyncCommand<AlcoholModel> _selectAlcoholCommand;
        public IMvxAsyncCommand<AlcoholModel> SelectAlcoholCommand
        {
            get
            {
                return _selectAlcoholCommand ??= new MvxAsyncCommand<AlcoholModel>(async alcohol =>
                {
                    await ProcessIsBusy(async () =>
                    {
                        // Passes the instance from the Prepare list, so the editor's popups change
                        // this same object. An Id that is not in that list passes null.
                        await NavigationService.Navigate<SelectAlcoholViewModel, AlcoholModel>(selectedAlcohols.FirstOrDefault(x => x.Id == alcohol.Id));
                    }, 50);
                });
            }
        }
        #endregion Commands

        #region Getters/Setters        
        MvxObservableCollection<AlcoholModel> _selectedAlcohols;
        public MvxObservableCollection<AlcoholModel> SelectedAlcohols
        {
            get { return _selectedAlcohols; }
            set { SetProperty(ref _selectedAlcohols, value); }
        }
        #endregion Getters/Setters
    }
}
