/*
 * Holds seven values for one item, identifying strings, a play count, a rating, a bookmark and a
 * last played date, all set through the constructor, which turns some missing strings into empty
 * ones.
 */
using System;
 
 namespace Database.Object
 {
     public class AdditionalInfo
     {
         public string UUID
         {
             get;
             set;
         }
         public string ContentUri
         {
             get;
             set;
         }
         public string ObjectID
         {
             get;
             set;
         }
         public int PlayCount
         {
             get;
             set;
         }
         public string LastPlayedDate
         {
             get;
             set;
         }
         public int Rating
         {
             get;
             set;
         }
         public string Bookmark
         {
             get;
             set;
         }
         public AdditionalInfo(string UUID, string contentUri, string objectID, int playCount, string lastPlayedDate, int rating, string bookmark)
         {
             this.UUID       = UUID;
             ContentUri     = contentUri;
             ObjectID       = objectID;
             PlayCount      = playCount;
             LastPlayedDate = lastPlayedDate;
             Rating         = rating;
             Bookmark       = bookmark;
 
             // Runs after the assignments, so null for contentUri, objectID or lastPlayedDate ends
             // up as "", while UUID and Bookmark keep null: new AdditionalInfo(null, null, "7", 0,
             // null, 3, null) gives ContentUri "" and LastPlayedDate "" but UUID and Bookmark
             // null. The public setters can still store null later.
             if (string.IsNullOrEmpty(contentUri))
             {
                 ContentUri = "";
             }
             if (string.IsNullOrEmpty(objectID))
             {
                 ObjectID = "";
             }
             if (string.IsNullOrEmpty(lastPlayedDate))
             {
                 LastPlayedDate = "";
             }
         }
     }
 }
