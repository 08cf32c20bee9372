/*
 * Describes a database layout as plain data: ten table names kept as static strings, and four
 * arrays of ColumnInfo entries, each giving a column's name, SQL type word and flags. The
 * constructor fills all four arrays once, and the read-only properties hand out those same arrays,
 * so every reader of one DBSchema instance sees the same entries. Nothing here opens a connection
 * or runs SQL; the entries only record column definitions for other code to read.
 */
using System;
 using System.Data.SQLite;
 
 namespace Database
 {
     public class DBSchema
     {
         /// <summary>
         /// As a value type, a fresh ColumnInfo() starts with null strings and false flags, so an
         /// entry below that sets only Name, Type, IsPrimary and IsUnique is left with IsForiegKey
         /// false and ReferenceTable and ReferenceKey null.
         /// </summary>
         public struct ColumnInfo
         {
             public string  Name;
             /// <summary>
             /// Holds the SQL type word as written, such as "text", "integer" or "BLOB"; SQLite
             /// matches type names without regard to case, so "BLOB" and "blob" give the same
             /// column type.
             /// </summary>
             public string  Type;
             public bool   IsPrimary;
             public bool   IsUnique;
             /// <summary>
             /// Set only on entries that also fill ReferenceTable and ReferenceKey, which name the
             /// table and column this one points at.
             /// </summary>
             public bool   IsForiegKey;
             public string ReferenceTable;
             public string ReferenceKey;
         };
         /// <summary>
         /// Static, so these names are shared by all DBSchema instances rather than held per
         /// instance.
         /// </summary>
         public static string DMSListTable         = "DMSList";
         public static string MusicObjectTable     = "MusicObjectList";
         public static string PhotoObjectTable     = "PhotoObjectList";
         public static string VideoObjectTable     = "VideoObjectList";
         public static string DocumentObjectTable  = "DocumentObjectList";
         public static string ResourceTable        = "ResourceList";
         public static string AdditionalInfoTable  = "AdditionalInfo";
         /// <summary>
         /// Three thumbnail table names are declared, while the class builds only one thumbnail
         /// column array; likewise four object table names sit beside a single item object column
         /// array.
         /// </summary>
         public static string MusicThumbnailImageTable = "MusicThumbnailImageList";
         public static string PhotoThumbnailImageTable = "PhotoThumbnailImageList";
         public static string VideoThumbnailImageTable = "VideoThumbnailImageList";
       
         /// <summary>
         /// Readonly stops the field from being pointed at another array, but the array elements
         /// can still be overwritten.
         /// </summary>
         private readonly ColumnInfo[] _DMSDeviceColumns;
         private readonly ColumnInfo[] _ItemObjectColumns;
         private readonly ColumnInfo[] _ItemResourceColumns;
         private readonly ColumnInfo[] _ItemThumbnailColumns;
         /// <summary>
         /// Returns the constructor's array itself, not a copy, so an element written through one
         /// read of the property is seen by every later read on the same instance.
         /// </summary>
         public ColumnInfo[] DMSDeviceTableColumnInfo { get { return _DMSDeviceColumns; } }
         public ColumnInfo[] ItemObjectTableColumnInfo { get { return _ItemObjectColumns; } }
         public ColumnInfo[] ItemResourceTableColumnInfo { get { return _ItemResourceColumns; } }
         public ColumnInfo[] ItemThumbnailColumns { get { return _ItemThumbnailColumns; } }
         /// <summary>
         /// Builds all four arrays on each construction, so two DBSchema instances hold separate
         /// arrays with equal contents.
         /// </summary>
         public DBSchema()  
         {
             // UUID here is the only entry flagged unique in any of the four arrays, and no entry
             // in any array sets IsPrimary, so none of these definitions names a primary key.
             _DMSDeviceColumns = new ColumnInfo[] 
             {   
                 new ColumnInfo() { Name = "UUID",              Type = "text",     IsPrimary = false, IsUnique = true},
                 new ColumnInfo() { Name = "SystemUpdateID",    Type = "integer",  IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "FriendlyName",      Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "IPAddress",         Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "IsAddToLibraryDMS", Type = "text",     IsPrimary = false, IsUnique = false},
             };
 
             // UUID is the only foreign key in this set and points at DMSList.UUID, the same
             // string as DMSListTable and the device column flagged unique. Only Class, Duration,
             // Size, PlayCount and Rating are typed integer; dates, GPS values, BitRate and the
             // rest are text, so SQL comparisons on them compare strings, for example "10" sorts
             // before "9".
             _ItemObjectColumns = new ColumnInfo[] 
             {   
                 new ColumnInfo() { Name = "ObjectID",           Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "UUID",               Type = "text",     IsPrimary = false, IsUnique = false,  IsForiegKey = true,  ReferenceTable = "DMSList",    ReferenceKey = "UUID"},
                 new ColumnInfo() { Name = "ParentID",           Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "Date",               Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "Title",              Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "Class",              Type = "integer",  IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "Genre",              Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "Album",              Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "Artist",             Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "ThumbnailUri",       Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "FriendlyName",       Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "ContentUri",         Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "Duration",           Type = "integer",  IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "Size",               Type = "integer",  IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "Resolution",         Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "ProtocolInfo",       Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "TransportInfo",      Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "DCMInfo",            Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "MTAMetaInfo",        Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "BookMark",           Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "MimeType",           Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "Format",             Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "VideoCodec",         Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "AudioCodec",         Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "BitRate",            Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "FValue",             Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "ExposureTime",       Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "ISOValue",           Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "CameraModel",        Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "GPSLongitude",       Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "GPSLatitude",        Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "ModifiationDate",    Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "CaptionURL",         Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "CaptionSubURL",      Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "CaptionExt",         Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "PlayCount",          Type = "integer",  IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "LastPlayedDate",     Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "Rating",             Type = "integer",  IsPrimary = false, IsUnique = false},
             };
 
             // A subset of the item object columns, each shared name keeping the same type word
             // there, e.g. Duration and Size stay integer. ObjectID is the foreign key here, and
             // UUID carries no foreign-key flag in this array, unlike in the item object array.
             _ItemResourceColumns = new ColumnInfo[] 
             {   
                 new ColumnInfo() { Name = "ContentUri",       Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "UUID",             Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "ObjectID",         Type = "text",     IsPrimary = false, IsUnique = false,  IsForiegKey = true,  ReferenceTable = "ObjectList",    ReferenceKey = "ObjectID"},
                 new ColumnInfo() { Name = "ProtocolInfo",     Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "TransportInfo",    Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "Duration",         Type = "integer",  IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "Resolution",       Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "MimeType",         Type = "text",     IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "Size",             Type = "integer",  IsPrimary = false, IsUnique = false},
             };
 
             // ThumbnailImage is the only entry typed BLOB in any of the four arrays; Size and
             // Valid are integer, the rest text. ThumbnailURI differs in case from ThumbnailUri in
             // the item object array: SQLite treats column names without regard to case, but C#
             // string equality on Name values is case-sensitive.
             _ItemThumbnailColumns = new ColumnInfo[] 
             {   
                 new ColumnInfo() { Name = "Title",           Type = "text",  IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "ThumbnailURI",    Type = "text",  IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "ThumbnailImage",  Type = "BLOB",  IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "UUID",            Type = "text",  IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "Size",            Type = "integer",  IsPrimary = false, IsUnique = false},
                 new ColumnInfo() { Name = "Valid",           Type = "integer",  IsPrimary = false, IsUnique = false},
             };
         }
     }
 }
