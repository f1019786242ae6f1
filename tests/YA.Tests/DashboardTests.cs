using SyriFen.Text;
using Xunit;

namespace YA.Tests
{
	public class DashboardTests
	{
		[Fact]
		public void AnItemThatDialsASipAddressNeedsItsHost()
		{
			Assert.False(AddressValidator.IsValidSipAddress("abc"));
			Assert.True(AddressValidator.IsValidSipAddress("sip:bob@example.com"));
		}
	}
}
