/*
 * Each class groups enums whose member names are the key, section and value texts, since
 * INIManager.GetString turns its key into the member's name with ToString.
 */
namespace SolneNo.UpdateCheck.UpdateControl.Util
{
    //  설정 파일과 레지스트리에서 쓰는 이름들

    class _IniMain
    {
        public enum Key { Name }
    }

    class _IniPackage
    {
        public enum Section { Main }
        public enum Key { Delta }
        public enum Value { True, False, Disable, Always, New, Addition }
    }

    class _RegistryPackage
    {
        public enum Key { Project, Delta }
    }

    class _RegistryProduct
    {
        public enum Key { Project, Delta, Path, FilePath }
    }

    class _RegistryProtocol
    {
        public enum Key { Path }
    }
}
