/*
 * Callback receiving a message and the exception raised while handling it.
 */
using System;

namespace TinyMessenger
{
    public interface ISubscriberErrorHandler
    {
        void Handle(ITinyMessage message, Exception exception);
    }
}
