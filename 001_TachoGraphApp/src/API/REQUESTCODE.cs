/*
 * Lists the request kinds numbered implicitly from 0, so LOGIN is 0 and CHECK_APP_VERSION is 12;
 * inserting a member shifts every later value.
 */
namespace TachoGraphApp.API
{
    public enum REQUESTCODE
    {
        LOGIN,

        FIRMWARE_UPGRADE,

        SEARCH_ADD_VRN,

        ADDNEWVRN,

        VCSEARCHVRN,

        VC_SEARCHVRN,

        VC_GET_LATEST_CHECKLIST,

        VC_GET_COMPLETE_CHECKLIST,

        VC_DOWNLOAD_CHECKLIST,

        VC_UPDATE_CHECKLIST,

        VC_IMAGE_UPLOAD,

        VC_IMAGE_DOWNLOAD,

        CHECK_APP_VERSION,
    }
}
