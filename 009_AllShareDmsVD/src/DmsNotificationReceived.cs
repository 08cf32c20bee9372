/*
 * Callback shape for code that takes one dms_notf_t and returns nothing.
 */
namespace AllShareDmsVD
{
    public delegate void DmsNotificationReceived(AllShareDmsVD.API.dms_notf_t msg);
}
