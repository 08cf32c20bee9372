/*
 * Builds SQL SELECT statements as strings for the media tables and the resource table. Every media
 * query reads the same shared column list. This lets UNION combine the music, photo, video and
 * document tables, since their columns line up by position. Values from callers are quoted through
 * ToSqlLiteral, while table names come from DBSchema or the caller.
 */
using System;
using System.Collections;

namespace Database
{
	public class SelectQueryRepository
	{
		/// <summary>
		/// The column order here decides the column order of every result row read from these
		/// queries.
		/// </summary>
		private static string SelectColumnList = " ObjectID, Title,  Class, Album, FriendlyName, ContentUri, Duration, Size, ThumbnailUri, Date, Genre, Artist, UUID, Resolution, ProtocolInfo, TransportInfo, DCMInfo, MTAMetaInfo, BookMark, ParentID, MimeType, VideoCodec, AudioCodec, BitRate, FValue, ExposureTime, ISOValue, CameraModel, GPSLongitude, GPSLatitude, ModifiationDate, CaptionURL, CaptionSubURL, CaptionExt, PlayCount, LastPlayedDate, Rating ";

		public static string GetQueryStringForMainLibraryContents(string tableName, ArrayList UUIDList)
		{
			string query = "SELECT  " + SelectColumnList + " FROM " + tableName + " WHERE ";

			// With an empty list the condition is always false, so no rows are returned.
			if (UUIDList.Count > 0)
			{
				query += "( ";
				for (int index = 0; index < UUIDList.Count; index++)
				{
					if (UUIDList[index] != null)
					{
						// Two UUIDs "a" and "b" produce "( UUID = 'a' OR UUID = 'b' ) ORDER BY
						// lower(Title) ASC". Sorting on lower(Title) orders titles without regard
						// to case.
						query += " UUID = " + ToSqlLiteral(UUIDList[index].ToString()) + " ";
						if (index != UUIDList.Count - 1)
						{
							query += "OR";
						}
					}
				}
				query += ") ORDER BY lower(Title) ASC ";
			}
			else
			{
				query += "1 = 0 ";
			}

			return query;
		}

		public static string GetQueryStringForRecentlyPlayedContents()
		{
			// UNION removes duplicate rows. The final ORDER BY and LIMIT apply to the combined
			// result, so the newest 25 played items from all four tables are returned, with ties
			// broken by title.
			string query = "SELECT  " + SelectColumnList + " FROM " + DBSchema.MusicObjectTable
						 + " WHERE PlayCount > 0  UNION SELECT  " + SelectColumnList + " FROM " + DBSchema.PhotoObjectTable
						 + " WHERE PlayCount > 0  UNION SELECT  " + SelectColumnList + " FROM " + DBSchema.VideoObjectTable
						 + " WHERE PlayCount > 0  UNION  SELECT " + SelectColumnList + " FROM " + DBSchema.DocumentObjectTable
						 + " WHERE PlayCount > 0  ORDER BY LastPlayedDate DESC, Title ASC  LIMIT 25 ";
			return query;
		}

		public static string GetQueryStringForOftenPlayedContents()
		{
			// Same union as the recently played query, but ranked by play count, highest first.
			string query = "SELECT " + SelectColumnList + " FROM " + DBSchema.MusicObjectTable
						 + " WHERE PlayCount > 0  UNION  SELECT " + SelectColumnList + " FROM " + DBSchema.PhotoObjectTable
						 + " WHERE PlayCount > 0  UNION  SELECT " + SelectColumnList + " FROM " + DBSchema.VideoObjectTable
						 + " WHERE PlayCount > 0  UNION  SELECT " + SelectColumnList + " FROM " + DBSchema.DocumentObjectTable
						 + " WHERE PlayCount > 0  ORDER BY PlayCount DESC, Title ASC  LIMIT 25 ";
			return query;
		}

		internal static string GetQueryStringForResouceList(string UUID, string ObjectID)
		{
			string query = "select ContentUri, Duration, Size, Resolution, ProtocolInfo, TransportInfo, Mimetype from "
						 + DBSchema.ResourceTable
						 + " where UUID = " + ToSqlLiteral(UUID)
						 + " AND ObjectID = " + ToSqlLiteral(ObjectID);
			return query;
		}

		private static string ToSqlLiteral(string value)
		{
			// Null becomes '' and inner quotes are doubled: O'Neil becomes 'O''Neil'.
			return "'" + (value ?? "").Replace("'", "''") + "'";
		}
	}
}
