/*
 * Base filter whose virtual members give neutral defaults: Prepare reports Not_Set, IsSameVersion
 * and both self-update flags return false, and ExceptItem does nothing. GetProductList lazily
 * creates one empty list per filter and returns that same list on every later call, so callers of
 * a filter that does not override it get a non-null, empty list.
 */
using System;
using SolneNo.UpdateCheck.UpdateControl;
using SolneNo.UpdateCheck.UpdateControl.Protocol;
using SolneNo.UpdateCheck.UpdateControl.Util;

namespace SolneNo.UpdateCheck.UpdateControl.Filter
{
    class FilterInterface
    {
        public virtual UpdateServerResult Prepare(ProtocolBase protocol) { return UpdateServerResult.Not_Set; }
        public virtual bool IsSameVersion(ProtocolBase protocol) { return false; }
        public virtual void ExceptItem(Object removeSelect, bool except) { }

        public virtual ProductListBase GetProductList()
        {
            if (m_dummy == null)
            {
                m_dummy = new ProductListDummy();
            }

            return m_dummy;
        }

        public virtual bool GetSelfUpdate()
        {
            return false;
        }

        public virtual bool GetOnlySelfUpdate()
        {
            return false;
        }


        #region 인스턴스들

        /// <summary>
        /// An empty list whose delta range is 0 to 0 and whose WriteUpdateVersion does nothing.
        /// </summary>
        class ProductListDummy : ProductListBase
        {
            public override int GetPossibleBeginDelta() { return 0; }
            public override int GetPossibleEndDelta() { return 0; }
            public override void WriteUpdateVersion() { }
        }
        ProductListDummy m_dummy;

        #endregion  //  인스턴스들
    }
}
