/*
 * Wraps a stored AlcoholEntity as a list item that can be deleted or edited through the messenger.
 * It passes the entity's Id to DeletableItem, so a delete message carries the same id as Id here.
 * EditCommand publishes an EditAlcoholMessage that holds this model.
 */
using System;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using Velbezo.Data.Entity;
using Velbezo.Data.Enums;

namespace Velbezo.Core.Model
{
    public class CustomAlcoholModel : DeletableItem
    {
        IMvxCommand _editCommand;

        public Guid Id { get; set; }
        public Guid AlcoholTypeId { get; set; }
        public double AlcoholContent { get; set; }
        public string Icon { get; set; }
        public string Name { get; set; }
        public string ContentText { get; set; }
        public AlcoholType AlcoholType { get; set; }

        public CustomAlcoholModel(AlcoholEntity alcohol, IMvxMessenger messenger) : base(alcohol.Id, messenger)
        {
            Id = alcohol.Id;
            AlcoholTypeId = alcohol.AlcoholTypeId;
            AlcoholContent = alcohol.AlcoholContent;
            // No percent sign is added here. ToString uses the current culture, and the Replace
            // changes a decimal comma such as 12,5 into 12.5.
            ContentText = AlcoholContent.ToString().Replace(",", ".");
            Name = alcohol.Name;
            Icon = alcohol.Icon;
            AlcoholType = alcohol.AlcoholType;
        }

        public IMvxCommand EditCommand => _editCommand ?? (_editCommand = new MvxCommand(() => _messenger.Publish(new EditAlcoholMessage(this, this))));
    }
}
