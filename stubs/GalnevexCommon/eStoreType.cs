// Stand-in for the publisher's common library (GalnevexCommon): the store kinds.
namespace GalnevexCommon
{
	public enum eStoreType
	{
		ONE_STORE,
	}
}
