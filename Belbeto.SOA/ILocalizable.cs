namespace Belbeto.SOA
{
	/// <summary>定义支持本地化的实体</summary>
	public interface ILocalizable
	{
		/// <summary>每个本地化属性关联的属性</summary>
		string LocalizedNames { get; set; }
	}
}
