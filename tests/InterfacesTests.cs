using Xunit;

namespace Bon.Tests
{
	public class InterfacesTests
	{
		[Fact]
		public void UrlBuilderBuildsUrl()
		{
			IUrl url = new UrlBuilder("http", "localhost", 26110, "/stream/Tuner0.ts").Url;
			Assert.Equal("http://localhost:26110/stream/Tuner0.ts", url.ToString());
		}
	}
}
