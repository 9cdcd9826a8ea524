/*
 * Lets a RecyclerView row be swiped away: the swiped holder's DataContext is cast to DeletableItem
 * and its DeleteCommand runs, while dragging stays disabled.
 */
using System;
using AndroidX.RecyclerView.Widget;
using Velbezo.Core.Model;
using MvvmCross.Commands;
using MvvmCross.DroidX.RecyclerView;

namespace Velbezo.Droid.Listeners
{
    public class SwipeToDismissTouchHelperCallback : ItemTouchHelper.SimpleCallback
    {
        public SwipeToDismissTouchHelperCallback(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Zero drag flags plus Left|Right swipe flags, so either horizontal swipe triggers
        /// OnSwiped.
        /// </summary>
        public SwipeToDismissTouchHelperCallback() : base(0, ItemTouchHelper.Left | ItemTouchHelper.Right)
        {
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            return false;
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            // Both casts throw if the holder or its DataContext has another type.
            MvxRecyclerViewHolder vh = (MvxRecyclerViewHolder) viewHolder;
            DeletableItem item = (DeletableItem) vh.DataContext;
            item.DeleteCommand.Execute();
        }
    }
}
