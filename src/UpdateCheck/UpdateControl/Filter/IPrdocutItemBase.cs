using System;

namespace SolneNo.UpdateCheck.UpdateControl.Filter
{
    interface IPrdocutItemBase
    {
        string GetProductName();
        string GetName();
        bool IsNewReleae();
        bool IsEnableUserSelect();
        bool IsShowItem();
        Uri GetUpdateInfoUri();
        string GetOldVersion();
        string GetNewVersion();
        bool IsRemoveMark();
    }
}
