/*
 * Declares fetching all events or one by ID, with a status passed to a callback, and incrementing
 * an event by steps.
 */
using System;
using System.Collections.Generic;
namespace GooglePlayGames.BasicApi.Events
{
    public interface IEventsClient
    {
        void FetchAllEvents(DataSource source, System.Action<ResponseStatus, List<IEvent>> callback);

        void FetchEvent(DataSource source, string eventId, System.Action<ResponseStatus, IEvent> callback);

        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
