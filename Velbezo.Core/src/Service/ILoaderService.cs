/*
 * A loading indicator that can be made cancellable, with CancelEvent as a settable handler.
 */
using System;

namespace Velbezo.Core.Service
{
    public interface ILoaderService
    {
        EventHandler CancelEvent { get; set; }

        void Show(string text, bool isCancellable = false);
        void Hide();
    }
}
