/*
 * Sends vendor-specific actions to the media server service selected by ServiceID, each offered as
 * a pair of extension methods on DMS. Both forms build a new Action from the action name and a
 * list of In arguments, look the service up on the server, and invoke it with the server's
 * UserAgent and false. The Async form returns the bool from InvokeActionAsync, and the response is
 * delivered elsewhere; the blocking form returns the Action that InvokeAction gives back. Each
 * call creates its own argument list and Action, so the only state shared between calls is
 * ServiceID.
 */
using System;
using System.Collections.Generic;

namespace DLNA.Controller.Server
{
    # region X_GetFeatureList
    public static class ExtensionActions
    {

        /// <summary>
        /// Shared by every method here; it is the same service id that BrowseExtension uses.
        /// </summary>
        private static ServiceIdName ServiceID = ServiceIdName.csds;

        /// <summary>
        /// Sends X_GetFeatureList with an empty argument list. The bool comes straight from
        /// InvokeActionAsync.
        /// </summary>
        public static bool X_GetFeatureListAsync(this DMS server)
        {
            List<Argument> argumentList = new List<Argument>();

            IAction action = new Action("X_GetFeatureList", argumentList);
            IService service = server[ServiceID];

            
            return service.InvokeActionAsync(action, server.UserAgent, false);
        }

        /// <summary>
        /// Returns the Action produced by InvokeAction, which holds whatever the server sent back
        /// for X_GetFeatureList.
        /// </summary>
        public static Action X_GetFeatureList(this DMS server)
        {
            List<Argument> argumentList = new List<Argument>();

            IAction action = new Action("X_GetFeatureList", argumentList);
            IService service = server[ServiceID];

            Action response = service.InvokeAction(action, server.UserAgent, false);
            return response;
        }

        #endregion


        #region X_SetBookmark
        /// <summary>
        /// The four arguments are added in the order CategoryType, RID, ObjectID, PosSecond. The
        /// blocking form below builds the same list, so the two must be changed together.
        /// </summary>
        public static bool X_SetBookmarkAsync(this DMS server, uint categoryType, uint rid, string objectID, uint posSecond)
        {
            List<Argument> argumentList = new List<Argument>();
            argumentList.Add(new Argument("CategoryType", Direction.In, categoryType));
            argumentList.Add(new Argument("RID", Direction.In, rid));
            argumentList.Add(new Argument("ObjectID", Direction.In, objectID));
            argumentList.Add(new Argument("PosSecond", Direction.In, posSecond));

            IAction action = new Action("X_SetBookmark", argumentList);
            IService service = server[ServiceID];

            
            return service.InvokeActionAsync(action, server.UserAgent, false);
        }

        /// <summary>
        /// Sends the same request as X_SetBookmarkAsync but waits and returns the response Action.
        /// </summary>
        public static Action X_SetBookmark(this DMS server, uint categoryType, uint rid, string objectID, uint posSecond)
        {
            List<Argument> argumentList = new List<Argument>();
            argumentList.Add(new Argument("CategoryType", Direction.In, categoryType));
            argumentList.Add(new Argument("RID", Direction.In, rid));
            argumentList.Add(new Argument("ObjectID", Direction.In, objectID));
            argumentList.Add(new Argument("PosSecond", Direction.In, posSecond));

            IAction action = new Action("X_SetBookmark", argumentList);
            IService service = server[ServiceID];

            Action response = service.InvokeAction(action, server.UserAgent, false);
            return response;
        }

        #endregion

        #region X_GetObjectIDFromIndex
        /// <summary>
        /// Sends CategoryType and Index, both as unsigned values, in that order.
        /// </summary>
        public static bool X_GetObjectIDFromIndexAsync(this DMS server, uint categoryType, uint index)
        {
            List<Argument> argumentList = new List<Argument>();
            argumentList.Add(new Argument("CategoryType", Direction.In, categoryType));
            argumentList.Add(new Argument("Index", Direction.In, index));

            IAction action = new Action("X_GetObjectIDFromIndex", argumentList);
            IService service = server[ServiceID];

            
            return service.InvokeActionAsync(action, server.UserAgent, false);
        }

        /// <summary>
        /// The response Action is returned as is, with no check of its contents.
        /// </summary>
        public static Action X_GetObjectIDFromIndex(this DMS server, uint categoryType, uint index)
        {
            List<Argument> argumentList = new List<Argument>();
            argumentList.Add(new Argument("CategoryType", Direction.In, categoryType));
            argumentList.Add(new Argument("Index", Direction.In, index));

            IAction action = new Action("X_GetObjectIDFromIndex", argumentList);
            IService service = server[ServiceID];

            Action response = service.InvokeAction(action, server.UserAgent, false);
            return response;
        }

        #endregion

        #region X_GetIndexFromRID
        /// <summary>
        /// Sends CategoryType and RID, in that order.
        /// </summary>
        public static bool X_GetIndexFromRIDAsync(this DMS server, uint categoryType, uint rid)
        {
            List<Argument> argumentList = new List<Argument>();
            argumentList.Add(new Argument("CategoryType", Direction.In, categoryType));
            argumentList.Add(new Argument("RID", Direction.In, rid));

            IAction action = new Action("X_GetIndexFromRID", argumentList);
            IService service = server[ServiceID];

            
            return service.InvokeActionAsync(action, server.UserAgent, false);
        }

        /// <summary>
        /// Blocking form with the same two arguments as X_GetIndexFromRIDAsync.
        /// </summary>
        public static Action X_GetIndexFromRID(this DMS server, uint categoryType, uint rid)
        {
            List<Argument> argumentList = new List<Argument>();
            argumentList.Add(new Argument("CategoryType", Direction.In, categoryType));
            argumentList.Add(new Argument("RID", Direction.In, rid));

            IAction action = new Action("X_GetIndexFromRID", argumentList);
            IService service = server[ServiceID];

            Action response = service.InvokeAction(action, server.UserAgent, false);
            return response;
        }

        #endregion

        #region X_GetLocusXmlUri
        /// <summary>
        /// Takes no arguments, like X_GetFeatureList.
        /// </summary>
        public static bool X_GetLocusXmlUriAsync(this DMS server)
        {
            List<Argument> argumentList = new List<Argument>();

            IAction action = new Action("X_GetLocusXmlUri", argumentList);
            IService service = server[ServiceID];

            
            return service.InvokeActionAsync(action, server.UserAgent, false);
        }

        public static Action X_GetLocusXmlUri(this DMS server)
        {
            List<Argument> argumentList = new List<Argument>();

            IAction action = new Action("X_GetLocusXmlUri", argumentList);
            IService service = server[ServiceID];

            Action response = service.InvokeAction(action, server.UserAgent, false);
            return response;
        }

        #endregion

        #region X_BACKUP_START
        /// <summary>
        /// NumOfContents is sent as an unsigned count and Elements as the caller's string,
        /// unchanged.
        /// </summary>
        public static bool X_BACKUP_STARTAsync(this DMS server, uint numOfContents, string elements)
        {
            List<Argument> argumentList = new List<Argument>();
            argumentList.Add(new Argument("NumOfContents", Direction.In, numOfContents));
            argumentList.Add(new Argument("Elements", Direction.In, elements));

            IAction action = new Action("X_BACKUP_START", argumentList);
            IService service = server[ServiceID];

            
            return service.InvokeActionAsync(action, server.UserAgent, false);
        }

        /// <summary>
        /// Builds the same argument list as X_BACKUP_STARTAsync and returns the response Action.
        /// </summary>
        public static Action X_BACKUP_START(this DMS server, uint numOfContents, string elements)
        {
            List<Argument> argumentList = new List<Argument>();
            argumentList.Add(new Argument("NumOfContents", Direction.In, numOfContents));
            argumentList.Add(new Argument("Elements", Direction.In, elements));

            IAction action = new Action("X_BACKUP_START", argumentList);
            IService service = server[ServiceID];

            Action response = service.InvokeAction(action, server.UserAgent, false);
            return response;
        }

        #endregion

        #region X_BACKUP_DONE
        /// <summary>
        /// Off is the only argument.
        /// </summary>
        public static bool X_BACKUP_DONEAsync(this DMS server, uint off)
        {
            List<Argument> argumentList = new List<Argument>();
            argumentList.Add(new Argument("Off", Direction.In, off));

            IAction action = new Action("X_BACKUP_DONE", argumentList);
            IService service = server[ServiceID];

            
            return service.InvokeActionAsync(action, server.UserAgent, false);
        }

        /// <summary>
        /// Blocking form of X_BACKUP_DONEAsync with the same single argument.
        /// </summary>
        public static Action X_BACKUP_DONE(this DMS server, uint off)
        {
            List<Argument> argumentList = new List<Argument>();
            argumentList.Add(new Argument("Off", Direction.In, off));

            IAction action = new Action("X_BACKUP_DONE", argumentList);
            IService service = server[ServiceID];

            Action response = service.InvokeAction(action, server.UserAgent, false);
            return response;
        }

        #endregion

    }
}
