/*
 * Builds UPnP ContentDirectory actions for a DMS and sends them through the service that the
 * server's indexer returns for ServiceID. Browse and Search invoke and block, then hand the raw
 * Action answer and the server's UDN to BrowseParse, which returns a BrowseResponse. The other
 * actions return the raw Action, or only whether the invoke started for the Async forms.
 */
using System;
using System.Collections.Generic;
using DLNA.SOAP;

namespace DLNA.Controller.Server
{
    /// <summary>
    /// ContentDirectory actions of a DMS; each blocking form returns the parsed answer, each Async
    /// form returns whether the invoke started and answers through the server's action-response
    /// event.
    /// </summary>
    public static class ContentDirectory
    {
        static ServiceIdName ServiceID = ServiceIdName.ContentDirectory;

        public static BrowseResponse Browse(DMS server, string objectID, BrowseFlag browseFlag, string filter, uint startingIndex, uint requestedCount, string sortCriteria)
        {
            // Arguments are added in the order the ContentDirectory service defines for Browse,
            // since UPnP expects in-arguments in that order, so reordering these Adds changes the
            // request.
            var arguments = new List<Argument>();
            arguments.Add(new Argument("ObjectID", Direction.IN, objectID));
            // The UPnP token, whatever name the caller used for the flag.
            arguments.Add(new Argument("BrowseFlag", Direction.IN, browseFlag == BrowseFlag.BrowseMetadata ? "BrowseMetadata" : "BrowseDirectChildren"));
            arguments.Add(new Argument("Filter", Direction.IN, filter));
            // StartingIndex and RequestedCount are uint, so no negative paging value can be sent,
            // and UPnP reads a RequestedCount of 0 as all remaining entries.
            arguments.Add(new Argument("StartingIndex", Direction.IN, startingIndex));
            arguments.Add(new Argument("RequestedCount", Direction.IN, requestedCount));
            arguments.Add(new Argument("SortCriteria", Direction.IN, sortCriteria));

            IAction action = new Action("Browse", arguments);
            Action response = server[ServiceID].InvokeAction(action, server.UserAgent, false);
            return BrowseParse.ResponseParse(response, server.UDN);
        }

        public static BrowseResponse Search(DMS server, string containerID, string searchCriteria, string filter, uint startingIndex, uint requestedCount, string sortCriteria)
        {
            var arguments = new List<Argument>();
            // Search uses the same paging and sort arguments as Browse, with ContainerID and
            // SearchCriteria in place of ObjectID and BrowseFlag, so its answer is parsed the same
            // way.
            arguments.Add(new Argument("ContainerID", Direction.IN, containerID));
            arguments.Add(new Argument("SearchCriteria", Direction.IN, searchCriteria));
            arguments.Add(new Argument("Filter", Direction.IN, filter));
            arguments.Add(new Argument("StartingIndex", Direction.IN, startingIndex));
            arguments.Add(new Argument("RequestedCount", Direction.IN, requestedCount));
            arguments.Add(new Argument("SortCriteria", Direction.IN, sortCriteria));

            IAction action = new Action("Search", arguments);
            Action response = server[ServiceID].InvokeAction(action, server.UserAgent, false);
            return BrowseParse.ResponseParse(response, server.UDN);
        }

        /// <summary>
        /// Returns the raw answer, and the caller reads the capability list out of the Action.
        /// </summary>
        public static Action GetSearchCapabilities(DMS server)
        {
            IAction action = new Action("GetSearchCapabilities", new List<Argument>());
            return server[ServiceID].InvokeAction(action, server.UserAgent, false);
        }

        public static bool CreateObjectAsync(DMS server, string containerID, string elements)
        {
            return server[ServiceID].InvokeActionAsync(CreateObjectAction(containerID, elements), server.UserAgent, false);
        }

        public static Action CreateObject(DMS server, string containerID, string elements)
        {
            return server[ServiceID].InvokeAction(CreateObjectAction(containerID, elements), server.UserAgent, false);
        }

        /// <summary>
        /// Shared by CreateObject and CreateObjectAsync so that both send the same ContainerID and
        /// Elements pair, where Elements is the DIDL-Lite text of the object to create.
        /// </summary>
        private static IAction CreateObjectAction(string containerID, string elements)
        {
            var arguments = new List<Argument>();
            arguments.Add(new Argument("ContainerID", Direction.IN, containerID));
            arguments.Add(new Argument("Elements", Direction.IN, elements));
            return new Action("CreateObject", arguments);
        }

        public static bool GetSystemUpdateIDAsync(DMS server)
        {
            IAction action = new Action("GetSystemUpdateID", new List<Argument>());
            return server[ServiceID].InvokeActionAsync(action, server.UserAgent, false);
        }

        public static Action GetSystemUpdateID(DMS server)
        {
            IAction action = new Action("GetSystemUpdateID", new List<Argument>());
            return server[ServiceID].InvokeAction(action, server.UserAgent, false);
        }
    }
}
