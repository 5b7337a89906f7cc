// Stand-in for the wyDay.TurboActivate licensing client, whose activation servers can't be had
// here: every check is refused.
namespace wyDay.TurboActivate
{
	/// <summary>
	/// The answers of a licence check.
	/// </summary>
	public enum IsGenuineResult
	{
		Genuine,
		GenuineFeaturesChanged,
		NotGenuine,
		NotGenuineInVM,
		InternetError
	}

	/// <summary>
	/// A licensing client that always answers NotGenuine.
	/// </summary>
	public class TurboActivate
	{
		public virtual IsGenuineResult IsGenuine(out int flags)
		{
			flags = 0;
			return IsGenuineResult.NotGenuine;
		}

		public virtual void Deactivate(bool eraseProductKey)
		{
		}
	}
}
