namespace Crosspromo{
	public class IconMeta
	{
	}
}
