/*
 * Invokes a generic event handler only when it is non-null, so events without subscribers can be
 * raised without a null check.
 */
using System;

namespace Melmevan.ExtensionMethods
{
    public static class EventHandlerExtensionMethods
    {
        public static void SafeInvoke<T>(this EventHandler<T> eventHandler, object sender, T eventArgs)
            where T : EventArgs
        {
            if (eventHandler != null)
            {
                eventHandler(sender, eventArgs);
            }
        }
    }
}
