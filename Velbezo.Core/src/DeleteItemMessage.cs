/*
 * Messenger message naming one item by its Guid, for subscribers to act on the matching entry.
 */
using MvvmCross.Plugin.Messenger;
using System;

namespace Velbezo.Core
{
    public class DeleteItemMessage : MvxMessage
    {
        public Guid Id { get; set; }

        public DeleteItemMessage(object sender, Guid id)
            : base(sender)
        {
            this.Id = id;
        }
    }
}
