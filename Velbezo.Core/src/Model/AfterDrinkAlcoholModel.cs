/*
 * A drink-list item that turns each user action (add, subtract, delete, edit amount) into an
 * AfterDrinkAlcoholMessage, which it publishes through the MvvmCross messenger, so whatever
 * subscribes decides what the action does. The item passes itself both as sender and as payload.
 * One constructor builds the item from a stored AlcoholEntity through the base class. The other
 * copies an existing item field by field, gives it a new Id and keeps the AlcoholId link. Both
 * constructors start the count at 1 with the text "1x".
 */
using Velbezo.Data.Entity;
using Velbezo.Data.Enums;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using System;

namespace Velbezo.Core.Model
{
    public class AfterDrinkAlcoholModel : AlcoholModel
    {
        /// <summary>
        /// Each constructor resolves this from the IoC container instead of taking it as a
        /// parameter, so a messenger must be registered before any instance is built.
        /// </summary>
        private readonly IMvxMessenger _messenger;

        private IMvxCommand _addCommand;
        /// <summary>
        /// Each command is built lazily on first read and then cached, so the view always binds to
        /// the same instance; the other three commands follow the same pattern.
        /// </summary>
        public IMvxCommand AddCommand => _addCommand ?? (_addCommand = new MvxCommand(() =>
        {
            // The item itself goes in as both sender and payload, so a subscriber can tell which
            // list entry raised the action.
            _messenger.Publish(new AfterDrinkAlcoholMessage(this, this, MessageAction.Add));
        }));

        private IMvxCommand _subCommand;
        public IMvxCommand SubCommand => _subCommand ?? (_subCommand = new MvxCommand(() =>
        {
            _messenger.Publish(new AfterDrinkAlcoholMessage(this, this, MessageAction.Sub));
        }));

        private IMvxCommand _deleteCommand;
        public IMvxCommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new MvxCommand(() =>
        {
            _messenger.Publish(new AfterDrinkAlcoholMessage(this, this, MessageAction.Delete));
        }));

        private IMvxCommand _editAmountCommand;
        public IMvxCommand EditAmountCommand => _editAmountCommand ?? (_editAmountCommand = new MvxCommand(() =>
        {
            _messenger.Publish(new AfterDrinkAlcoholMessage(this, this, MessageAction.EditAmount));
        }));

        /// <summary>
        /// Links back to the source alcohol entity; copies made with the second constructor share
        /// it, while each copy gets its own Id.
        /// </summary>
        public Guid AlcoholId { get; set; }
        /// <summary>
        /// Count is a plain property and CountText raises change notification; neither setter
        /// updates the other, so code that changes the count must set both.
        /// </summary>
        public int Count { get; set; }
        private string _countText;
        public string CountText
        {
            get => _countText;
            set => SetProperty(ref _countText, value);
        }

        public AfterDrinkAlcoholModel(AlcoholEntity alcohol, bool isAddButton = false) : base(alcohol, isAddButton)
        {
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

            IsAddButton = isAddButton;
            AlcoholId = alcohol.Id;
            Count = 1;
            CountText = "1x";
        }

        /// <summary>
        /// This base constructor gets no entity, so every displayed field below is copied by hand
        /// from the source item.
        /// </summary>
        public AfterDrinkAlcoholModel(AfterDrinkAlcoholModel alcohol, bool isAddButton = false) : base(isAddButton)
        {
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

            IsAddButton = isAddButton;
            // A fresh Id keeps the copy distinct from its source in lists and messages; AlcoholId
            // still ties both to the same entity.
            Id = Guid.NewGuid();
            AlcoholId = alcohol.AlcoholId;
            Count = 1;
            CountText = "1x";

            AmountText = alcohol.AmountText;
            AmountInMl = alcohol.AmountInMl;
            AmountInCl = alcohol.AmountInCl;
            AmountInOzUs = alcohol.AmountInOzUs;
            AmountInOzUk = alcohol.AmountInOzUk;

            AlcoholContent = alcohol.AlcoholContent;
            // The text is rebuilt, not copied, and commas become dots: a content of 4,5 under a
            // comma-decimal culture formats as "4,5 %" and ends up as "4.5 %".
            ContentText = ($"{AlcoholContent} %").Replace(",", ".");

            Name = alcohol.Name;
            Icon = alcohol.Icon;
            AlcoholType = alcohol.AlcoholType;
        }
    }
}
