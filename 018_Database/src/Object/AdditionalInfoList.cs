/*
 * Keeps AdditionalInfo entries as a plain List under its own type name.
 */
using System;
 using System.Collections.Generic;
 
 namespace Database.Object
 {
     public  class AdditionalInfoList : List<AdditionalInfo>
     {
         public AdditionalInfoList()
             : base() 
         {
         }
     }
 }
