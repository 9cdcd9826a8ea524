/*
 * Base for list items that request their own deletion by publishing a DeleteItemMessage with the
 * id given at construction; derived types reuse the protected messenger for their own messages.
 */
using System;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Velbezo.Core.Model
{
    
    public class DeletableItem : MvxViewModel
    {
        readonly Guid _id;

        protected readonly IMvxMessenger _messenger;

        public DeletableItem(Guid id, IMvxMessenger messenger)
        {
            _id = id;
            _messenger = messenger;
        }

        IMvxCommand _deleteCommand;
        /// <summary>
        /// Created on first read and reused afterwards; each execution publishes again, so repeated
        /// taps send repeated messages.
        /// </summary>
        public IMvxCommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new MvxCommand(() => _messenger.Publish(new DeleteItemMessage(this, _id))));
    }
}
