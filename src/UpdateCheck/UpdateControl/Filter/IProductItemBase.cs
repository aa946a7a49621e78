/*
 * Contract for a product entry: its names, old and new versions, an update information Uri and
 * display flags.
 */
using System;

namespace SolneNo.UpdateCheck.UpdateControl.Filter
{
    interface IProductItemBase
    {
        string GetProductName();
        string GetName();
        bool IsNewRelease();
        bool IsEnableUserSelect();
        bool IsShowItem();
        Uri GetUpdateInfoUri();
        string GetOldVersion();
        string GetNewVersion();
        bool IsRemoveMark();
    }
}
