/*
 * Builds SQL statement text for item resource, item object, device, play-info and thumbnail tables
 * by string concatenation. Whole-row builders take column names from a fresh DBSchema column array
 * and pair them by position with the object's fields, so the array order must match the field
 * order written here. Text values pass through escapeText and are wrapped in single quotes, while
 * numeric fields are appended bare. Table names are spliced in unchanged, and every method only
 * returns a string; executing it is left to the caller.
 */
using System;

using Database.Object;

namespace Database
{
    public class UpdateQueryRepository
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal; for example, it's
        /// becomes it''s. Non-string values are converted with ToString first. A null input returns
        /// null, which the callers' concatenation and StringBuilder.Append turn into nothing, so a
        /// null field ends up as the empty literal '' rather than SQL NULL.
        /// </summary>
        private static string escapeText(object value)
        {
            if (value == null)
            {
                return null;
            }
            return value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Builds an insert-or-replace for one ItemResource row. When the new row clashes with an
        /// existing one on a unique key, the existing row is replaced instead of the statement
        /// failing. The column list is generated from the schema array, but the nine values are
        /// written by hand in the order ContentUri, UUID, ObjectID, ProtocolInfo, TransportInfo,
        /// Duration, Resolution, MimeType, Size, so the array must hold exactly nine columns in
        /// that order.
        /// </summary>
        public static string getUpsertQueryText(string tableName, ItemResource itemResource)
        {
            // A new DBSchema is created on every call, and only its ItemResource column array is
            // read.
            DBSchema dbSchema = new DBSchema();
            DBSchema.ColumnInfo[] itemObjectColumnInfos = dbSchema.ItemResourceTableColumnInfo;

            // The extra " " gives a doubled space before the table name, which SQL ignores.
            string query = "insert or replace into " + " " + tableName + " (";
            // Joins the column names with ", " and adds no trailing comma; for names a, b and c
            // the loop yields a, b, c.
            for (int index = 0; index < itemObjectColumnInfos.Length; index++)
            {
                query += itemObjectColumnInfos[index].Name;
                if (index != itemObjectColumnInfos.Length - 1)
                {
                    query += ", ";
                }
            }

            // Duration is appended without quotes, so it is written as a numeric literal, while
            // Size goes through escapeText and is quoted as text.
            query += ") values ('" +
                escapeText(itemResource.ContentUri) + "', '" +
                escapeText(itemResource.UUID) + "', '" +
                escapeText(itemResource.ObjectID) + "', '" +
                escapeText(itemResource.ProtocolInfo) + "', '" +
                escapeText(itemResource.TransportInfo) + "', " +
                itemResource.Duration + ", '" +
                escapeText(itemResource.Resolution) + "', '" +
                escapeText(itemResource.MimeType) + "', '" +
                escapeText(itemResource.Size) +
                "')";

            return query;
        }

        /// <summary>
        /// Produces the same text as the ItemResource upsert but with a plain insert, so a row
        /// whose unique key already exists makes the statement fail rather than replacing that row.
        /// </summary>
        public static string getInsertQueryText(string tableName, ItemResource itemResource)
        {
            DBSchema dbSchema = new DBSchema();
            DBSchema.ColumnInfo[] itemObjectColumnInfos = dbSchema.ItemResourceTableColumnInfo;

            string query = "insert into " + " " + tableName + " (";
            for (int index = 0; index < itemObjectColumnInfos.Length; index++)
            {
                query += itemObjectColumnInfos[index].Name;
                if (index != itemObjectColumnInfos.Length - 1)
                {
                    query += ", ";
                }
            }

            // These values must stay in the same order as the schema array; changing one list
            // without the other shifts data into the wrong columns without any error.
            query += ") values ('" +
                escapeText(itemResource.ContentUri) + "', '" +
                escapeText(itemResource.UUID) + "', '" +
                escapeText(itemResource.ObjectID) + "', '" +
                escapeText(itemResource.ProtocolInfo) + "', '" +
                escapeText(itemResource.TransportInfo) + "', " +
                itemResource.Duration + ", '" +
                escapeText(itemResource.Resolution) + "', '" +
                escapeText(itemResource.MimeType) + "', '" +
                escapeText(itemResource.Size) +
                "')";

            return query;
        }

        /// <summary>
        /// Rewrites all nine ItemResource columns by fixed indices 0 to 8 and picks the row whose
        /// column 0 equals ContentUri. Because the new value is also the lookup key, a row's
        /// ContentUri cannot be changed through this statement.
        /// </summary>
        public static string getUpdateQueryText(string tableName, ItemResource itemResource)
        {
            DBSchema dbSchema = new DBSchema();
            DBSchema.ColumnInfo[] itemObjectColumnInfos = dbSchema.ItemResourceTableColumnInfo;

            string query = "update " + " " + tableName + " set " + " ";
            // Each assignment ends with a comma except the last one, which ends with a space
            // before the where clause. Adding a column means moving that rule to the new last
            // entry.
            query += itemObjectColumnInfos[0].Name + "='" + escapeText(itemResource.ContentUri) + "',";
            query += itemObjectColumnInfos[1].Name + "='" + escapeText(itemResource.UUID) + "',";
            query += itemObjectColumnInfos[2].Name + "='" + escapeText(itemResource.ObjectID) + "',";
            query += itemObjectColumnInfos[3].Name + "='" + escapeText(itemResource.ProtocolInfo) + "',";
            query += itemObjectColumnInfos[4].Name + "='" + escapeText(itemResource.TransportInfo) + "',";
            // Duration is the only unquoted value here, as in the insert builders.
            query += itemObjectColumnInfos[5].Name + "=" + itemResource.Duration + ",";
            query += itemObjectColumnInfos[6].Name + "='" + escapeText(itemResource.Resolution) + "',";
            query += itemObjectColumnInfos[7].Name + "='" + escapeText(itemResource.MimeType) + "',";
            query += itemObjectColumnInfos[8].Name + "='" + escapeText(itemResource.Size) + "' ";

            // For a ContentUri of x.mp4 the statement ends with where <column 0>= 'x.mp4'. If no
            // row has that value, the update changes zero rows and reports no error.
            query += " where " + itemObjectColumnInfos[0].Name + "= '" + escapeText(itemResource.ContentUri) + "'";

            return query;
        }

        /// <summary>
        /// Rewrites all 38 ItemObject columns, indices 0 to 37, and selects the row whose column 0
        /// equals ObjectID. A StringBuilder avoids creating a new string at each of the many append
        /// steps in this long statement.
        /// </summary>
        public static string getUpdateQueryText(string tableName, ItemObject itemObject)
        {
            DBSchema dbSchema = new DBSchema();
            DBSchema.ColumnInfo[] itemObjectColumnInfos = dbSchema.ItemObjectTableColumnInfo;

            // The text starts with "update" and a space; the column assignments then follow in
            // schema index order.
            System.Text.StringBuilder queryBuilder = new System.Text.StringBuilder("update" + " ");
            queryBuilder.Append(tableName);
            queryBuilder.Append(" set" + " ");
            // Each text field follows the same three steps: the name with an opening quote, the
            // escaped value, then a closing quote and comma. A null field appends nothing, which
            // gives name=''.
            queryBuilder.Append(itemObjectColumnInfos[0].Name + "='");
            queryBuilder.Append(escapeText(itemObject.ObjectID));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[1].Name + "='");
            queryBuilder.Append(escapeText(itemObject.UUID));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[2].Name + "='");
            queryBuilder.Append(escapeText(itemObject.ParentID));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[3].Name + "='");
            queryBuilder.Append(escapeText(itemObject.Date));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[4].Name + "='");
            queryBuilder.Append(escapeText(itemObject.Title));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[5].Name + "='");
            queryBuilder.Append(escapeText(itemObject.Class));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[6].Name + "='");
            queryBuilder.Append(escapeText(itemObject.Genre));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[7].Name + "='");
            queryBuilder.Append(escapeText(itemObject.Album));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[8].Name + "='");
            queryBuilder.Append(escapeText(itemObject.Artist));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[9].Name + "='");
            queryBuilder.Append(escapeText(itemObject.ThumbnailURI));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[10].Name + "='");
            queryBuilder.Append(escapeText(itemObject.FriendlyName));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[11].Name + "='");
            queryBuilder.Append(escapeText(itemObject.ContentUri));
            queryBuilder.Append("',");
            // Duration and Size are written without quotes as numeric literals, unlike the
            // surrounding text fields.
            queryBuilder.Append(itemObjectColumnInfos[12].Name + "=");
            queryBuilder.Append(itemObject.Duration);
            queryBuilder.Append(",");
            queryBuilder.Append(itemObjectColumnInfos[13].Name + "=");
            queryBuilder.Append(itemObject.Size);
            queryBuilder.Append(",");
            queryBuilder.Append(itemObjectColumnInfos[14].Name + "='");
            queryBuilder.Append(escapeText(itemObject.Resolution));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[15].Name + "='");
            queryBuilder.Append(escapeText(itemObject.ProcotolInfo));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[16].Name + "='");
            queryBuilder.Append(escapeText(itemObject.TransportInfo));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[17].Name + "='");
            queryBuilder.Append(escapeText(itemObject.DMCInfo));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[18].Name + "='");
            queryBuilder.Append(escapeText(itemObject.MTAMetaInfo));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[19].Name + "='");
            // BookMark is written as quoted text here, whereas the AdditionalInfo update writes
            // its Bookmark unquoted.
            queryBuilder.Append(escapeText(itemObject.BookMark));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[20].Name + "='");
            queryBuilder.Append(escapeText(itemObject.Mimetype));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[21].Name + "='");
            queryBuilder.Append(escapeText(itemObject.Format));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[22].Name + "='");
            queryBuilder.Append(escapeText(itemObject.VideoCodec));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[23].Name + "='");
            queryBuilder.Append(escapeText(itemObject.AudioCodec));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[24].Name + "='");
            queryBuilder.Append(escapeText(itemObject.BitRate));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[25].Name + "='");
            queryBuilder.Append(escapeText(itemObject.FValue));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[26].Name + "='");
            queryBuilder.Append(escapeText(itemObject.ExposureTime));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[27].Name + "='");
            queryBuilder.Append(escapeText(itemObject.ISOValue));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[28].Name + "='");
            queryBuilder.Append(escapeText(itemObject.CameraModel));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[29].Name + "='");
            queryBuilder.Append(escapeText(itemObject.GPSLongitude));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[30].Name + "='");
            queryBuilder.Append(escapeText(itemObject.GPSLatitude));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[31].Name + "='");
            queryBuilder.Append(escapeText(itemObject.ModifiationDate));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[32].Name + "='");
            queryBuilder.Append(escapeText(itemObject.CaptionURL));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[33].Name + "='");
            queryBuilder.Append(escapeText(itemObject.CaptionSubURL));
            queryBuilder.Append("',");
            queryBuilder.Append(itemObjectColumnInfos[34].Name + "='");
            queryBuilder.Append(escapeText(itemObject.CaptionExt));
            queryBuilder.Append("',");
            // PlayCount is appended bare as a number.
            queryBuilder.Append(itemObjectColumnInfos[35].Name + "=");
            queryBuilder.Append(itemObject.PlayCount);
            queryBuilder.Append(",");
            queryBuilder.Append(itemObjectColumnInfos[36].Name + "='");
            queryBuilder.Append(escapeText(itemObject.LastPlayedDate));
            queryBuilder.Append("',");
            // Rating is the last assignment, so it is followed by a space instead of a comma
            // before where.
            queryBuilder.Append(itemObjectColumnInfos[37].Name + "=");
            queryBuilder.Append(itemObject.Rating + " ");
            // The key column also appears in the set list, so the row keeps the same ObjectID it
            // was found by.
            queryBuilder.Append("where" + " ");
            queryBuilder.Append(itemObjectColumnInfos[0].Name + "= '");
            queryBuilder.Append(escapeText(itemObject.ObjectID));
            queryBuilder.Append("'");

            return queryBuilder.ToString();
        }

        /// <summary>
        /// Builds an insert-or-replace for a full ItemObject row. The column list comes from the
        /// loop, and the 38 values follow in the same hand-written order as in the ItemObject
        /// update, so the schema order and this list must change together.
        /// </summary>
        public static string getUpsertQueryText(string tableName, ItemObject itemObject)
        {
            DBSchema dbSchema = new DBSchema();
            DBSchema.ColumnInfo[] itemObjectColumnInfos = dbSchema.ItemObjectTableColumnInfo;

            System.Text.StringBuilder queryBuilder = new System.Text.StringBuilder("insert or replace into" + " ");
            queryBuilder.Append(tableName);
            queryBuilder.Append(" (");

            // For an n-column array this appends n names separated by n-1 commas.
            for (int index = 0; index < itemObjectColumnInfos.Length; index++)
            {
                queryBuilder.Append(itemObjectColumnInfos[index].Name);
                if (index != itemObjectColumnInfos.Length - 1)
                {
                    queryBuilder.Append(", ");
                }
            }

            queryBuilder.Append(")" + " ");
            queryBuilder.Append("values" + " ");
            // The value list opens with "(" and the first quote together, and each later text
            // value is preceded by a space and a quote, giving ('id', 'uuid', ...).
            queryBuilder.Append("('");
            queryBuilder.Append(escapeText(itemObject.ObjectID));
            queryBuilder.Append("',");
            queryBuilder.Append(" '");
            queryBuilder.Append(escapeText(itemObject.UUID));
            queryBuilder.Append("',");
            queryBuilder.Append(" '");
            queryBuilder.Append(escapeText(itemObject.ParentID));
            queryBuilder.Append("',");
            queryBuilder.Append(" '");
            queryBuilder.Append(escapeText(itemObject.Date));
            queryBuilder.Append("',");
            queryBuilder.Append(" '");
            queryBuilder.Append(escapeText(itemObject.Title));
            queryBuilder.Append("',");
            queryBuilder.Append(" '");
            queryBuilder.Append(escapeText(itemObject.Class));
            queryBuilder.Append("',");
            queryBuilder.Append(" '");
            queryBuilder.Append(escapeText(itemObject.Genre));
            queryBuilder.Append("',");
            queryBuilder.Append(" '");
            queryBuilder.Append(escapeText(itemObject.Album));
            queryBuilder.Append("',");
            queryBuilder.Append(" '");
            queryBuilder.Append(escapeText(itemObject.Artist));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.ThumbnailURI));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.FriendlyName));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.ContentUri));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            // Duration and Size are bare numbers, so only a space precedes them and no quote
            // follows.
            queryBuilder.Append(itemObject.Duration);
            queryBuilder.Append(",");
            queryBuilder.Append(" ");
            queryBuilder.Append(itemObject.Size);
            queryBuilder.Append(",");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.Resolution));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.ProcotolInfo));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.TransportInfo));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.DMCInfo));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.MTAMetaInfo));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.BookMark));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.Mimetype));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.Format));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.VideoCodec));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.AudioCodec));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.BitRate));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.FValue));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.ExposureTime));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.ISOValue));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.CameraModel));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.GPSLongitude));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.GPSLatitude));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.ModifiationDate));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.CaptionURL));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.CaptionSubURL));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.CaptionExt));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            // PlayCount and Rating are bare numbers; Rating closes the list with ")" and has no
            // trailing comma.
            queryBuilder.Append(itemObject.PlayCount);
            queryBuilder.Append(",");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.LastPlayedDate));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append(itemObject.Rating);
            queryBuilder.Append(")");

            return queryBuilder.ToString();
        }

        /// <summary>
        /// Matches the ItemObject upsert except for the plain insert verb, so an existing key makes
        /// the statement fail instead of replacing the row. Keep the two value lists in step when
        /// columns change.
        /// </summary>
        public static string getInsertQueryText(string tableName, ItemObject itemObject)
        {
            DBSchema dbSchema = new DBSchema();
            DBSchema.ColumnInfo[] itemObjectColumnInfos = dbSchema.ItemObjectTableColumnInfo;

            System.Text.StringBuilder queryBuilder = new System.Text.StringBuilder("insert into" + " ");
            queryBuilder.Append(tableName);
            queryBuilder.Append(" (");

            for (int index = 0; index < itemObjectColumnInfos.Length; index++)
            {
                queryBuilder.Append(itemObjectColumnInfos[index].Name);
                if (index != itemObjectColumnInfos.Length - 1)
                {
                    queryBuilder.Append(", ");
                }
            }

            queryBuilder.Append(")" + " ");
            queryBuilder.Append("values" + " ");
            // The value order must mirror the schema column array, from index 0 (ObjectID) through
            // index 37 (Rating), as spelled out in the ItemObject update builder.
            queryBuilder.Append("('");
            queryBuilder.Append(escapeText(itemObject.ObjectID));
            queryBuilder.Append("',");
            queryBuilder.Append(" '");
            queryBuilder.Append(escapeText(itemObject.UUID));
            queryBuilder.Append("',");
            queryBuilder.Append(" '");
            queryBuilder.Append(escapeText(itemObject.ParentID));
            queryBuilder.Append("',");
            queryBuilder.Append(" '");
            queryBuilder.Append(escapeText(itemObject.Date));
            queryBuilder.Append("',");
            queryBuilder.Append(" '");
            queryBuilder.Append(escapeText(itemObject.Title));
            queryBuilder.Append("',");
            queryBuilder.Append(" '");
            queryBuilder.Append(escapeText(itemObject.Class));
            queryBuilder.Append("',");
            queryBuilder.Append(" '");
            queryBuilder.Append(escapeText(itemObject.Genre));
            queryBuilder.Append("',");
            queryBuilder.Append(" '");
            queryBuilder.Append(escapeText(itemObject.Album));
            queryBuilder.Append("',");
            queryBuilder.Append(" '");
            queryBuilder.Append(escapeText(itemObject.Artist));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.ThumbnailURI));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.FriendlyName));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.ContentUri));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append(itemObject.Duration);
            queryBuilder.Append(",");
            queryBuilder.Append(" ");
            queryBuilder.Append(itemObject.Size);
            queryBuilder.Append(",");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.Resolution));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.ProcotolInfo));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.TransportInfo));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.DMCInfo));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.MTAMetaInfo));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.BookMark));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.Mimetype));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.Format));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.VideoCodec));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.AudioCodec));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.BitRate));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.FValue));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.ExposureTime));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.ISOValue));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.CameraModel));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.GPSLongitude));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.GPSLatitude));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.ModifiationDate));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.CaptionURL));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.CaptionSubURL));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.CaptionExt));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append(itemObject.PlayCount);
            queryBuilder.Append(",");
            queryBuilder.Append(" ");
            queryBuilder.Append("'");
            queryBuilder.Append(escapeText(itemObject.LastPlayedDate));
            queryBuilder.Append("',");
            queryBuilder.Append(" ");
            queryBuilder.Append(itemObject.Rating);
            queryBuilder.Append(")");

            return queryBuilder.ToString();
        }
        /// <summary>
        /// DMSDevice 항목 테이블을 수정하는 query 생성
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="dmsDevice"></param>
        /// <returns></returns>
        public static string getUpdateQueryText(string tableName, DMSDevice dmsDevice)
        {
            // Pairs column indices 0 to 4 with DeviceUDN, SystemUpdateID, FriendlyName, IPAddress
            // and IsAddToLibraryDMS. The row is matched on column 0 by DeviceUDN, so a device's
            // UDN cannot be changed through this statement.
            DBSchema dbSchema = new DBSchema();
            DBSchema.ColumnInfo[] dmsDeviceColumnInfos = dbSchema.DMSDeviceTableColumnInfo;

            string query = "update " + " " + tableName + " set " + " ";
            query += dmsDeviceColumnInfos[0].Name + "='" + escapeText(dmsDevice.DeviceUDN) + "',";
            // SystemUpdateID is written bare here, whereas the DMSDevice insert wraps it in
            // quotes.
            query += dmsDeviceColumnInfos[1].Name + "=" + dmsDevice.SystemUpdateID + ",";
            query += dmsDeviceColumnInfos[2].Name + "='" + escapeText(dmsDevice.FriendlyName) + "',";
            query += dmsDeviceColumnInfos[3].Name + "='" + escapeText(dmsDevice.IPAddress) + "',";
            // IsAddToLibraryDMS goes through escapeText, so whatever its ToString returns is
            // written as a quoted literal.
            query += dmsDeviceColumnInfos[4].Name + "='" + escapeText(dmsDevice.IsAddToLibraryDMS) + "' ";

            query += " where " + dmsDeviceColumnInfos[0].Name + "= '" + escapeText(dmsDevice.DeviceUDN) + "'";
            return query;
        }

        /// <summary>
        /// DMSDevice 항목 테이블을 추가하는 query 생성 
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="dmsDevice"></param>
        /// <returns></returns>
        public static string getInsertQueryText(string tableName, DMSDevice dmsDevice)
        {
            // Builds the column list from the schema and five positional values in the order
            // DeviceUDN, SystemUpdateID, FriendlyName, IPAddress, IsAddToLibraryDMS. All five
            // values are quoted, SystemUpdateID included.
            DBSchema dbSchema = new DBSchema();
            DBSchema.ColumnInfo[] dmsDeviceColumnInfos = dbSchema.DMSDeviceTableColumnInfo;

            string query = "insert into " + " " + tableName + " (";
            for (int index = 0; index < dmsDeviceColumnInfos.Length; index++)
            {
                query += dmsDeviceColumnInfos[index].Name;
                if (index != dmsDeviceColumnInfos.Length - 1)
                {
                    query += ", ";
                }
            }

            query += ") values ('" +
                escapeText(dmsDevice.DeviceUDN) + "', '" +
                escapeText(dmsDevice.SystemUpdateID) + "', '" +
                escapeText(dmsDevice.FriendlyName) + "', '" +
                escapeText(dmsDevice.IPAddress) + "', '" +
                escapeText(dmsDevice.IsAddToLibraryDMS) +
                "')";

            return query;
        }

        /// <summary>
        /// Deletes every row of the given table whose UUID column matches, with no other condition.
        /// The column name UUID is fixed, so any table passed in must have a column of that name.
        /// </summary>
        public static String getDeleteQueryByUUID(String tableName, String UUID)
        {
            // A null UUID yields where UUID ='', which matches only rows holding an empty string,
            // never rows where UUID is NULL.
            String deleteQuery = "delete from " + " " + tableName + " where UUID ='" + escapeText(UUID) + "'";
            return deleteQuery;
        }

        /// <summary>
        /// Updates only the four play-info columns, which are named directly instead of taken from
        /// DBSchema, and limits the change to rows matching both UUID and ObjectID. Bookmark,
        /// PlayCount and Rating are appended bare, while LastPlayedDate is quoted text.
        /// </summary>
        public static string getUpdateQueryText(string tableName, AdditionalInfo additionalInfo)
        {
            string updateQuery = "update " + " " + tableName + " set " + " ";
            updateQuery = updateQuery + "BookMark=" + additionalInfo.Bookmark + ",";
            updateQuery = updateQuery + "PlayCount=" + additionalInfo.PlayCount + ",";
            updateQuery = updateQuery + "LastPlayedDate='" + escapeText(additionalInfo.LastPlayedDate) + "',";
            updateQuery = updateQuery + "Rating=" + additionalInfo.Rating + " ";

            // Both conditions must hold, so a row with the right UUID but a different ObjectID is
            // left unchanged.
            updateQuery = updateQuery + " where UUID = '" + escapeText(additionalInfo.UUID) + "' and ObjectID = '" + escapeText(additionalInfo.ObjectID) + "'";
            return updateQuery;
        }

        /// <summary>
        /// Sets the Valid flag on every thumbnail row of one content UUID. With the 1 and -1 values
        /// used by ItemThumbnail, passing -1 marks all of that content's thumbnails invalid at
        /// once.
        /// </summary>
        public static string getThumbnailUpdateQuerybyUUID(string tableName, string UUID, int valid)
        {
            string updateQuery = "update " + " " + tableName + " set " + " ";
            updateQuery = updateQuery + "Valid=" + valid + " ";
            updateQuery = updateQuery + " where UUID = '" + escapeText(UUID) + "'";

            return updateQuery;
        }

        /// <summary>
        /// Makes the same flag change keyed by ThumbnailURI instead, so it affects only rows with
        /// exactly that URI.
        /// </summary>
        public static string getThumbnailUpdateQuerybyURI(string tableName, string thumbnailURI, int valid)
        {
            string updateQuery = "update " + " " + tableName + " set " + " ";
            updateQuery = updateQuery + "Valid=" + valid + " ";
            updateQuery = updateQuery + " where ThumbnailURI = '" + escapeText(thumbnailURI) + "'";

            return updateQuery;
        }

        /// <summary>
        /// Deletes only the rows of a UUID whose Valid equals the given value. For example, UUID u1
        /// with valid -1 removes u1's invalid thumbnails and keeps those with Valid 1. Because
        /// valid is an int, it is appended unquoted.
        /// </summary>
        public static String getThumbnailDeleteQueryByUUID(String tableName, String UUID, int valid)
        {
            String deleteQuery = "delete from " + " " + tableName + " where UUID ='" + escapeText(UUID) + "' and Valid = " + valid;
            return deleteQuery;
        }

        /// <summary>
        /// Renames a thumbnail URI: every row whose ThumbnailURI equals key gets value instead.
        /// After that, value is the URI that the by-URI flag update must be given to reach those
        /// rows.
        /// </summary>
        public static String getThumbnailURIUpdateQuery(String tableName, String key, String value)
        {
            String updateQuery = "update " + " " + tableName + " set " + " ";
            updateQuery = updateQuery + "ThumbnailURI='" + escapeText(value) + "'";
            updateQuery = updateQuery + " where ThumbnailURI = '" + escapeText(key) + "'";
            return updateQuery;
        }


    }
}
