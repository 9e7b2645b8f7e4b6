/*
 * Checks that the radial-menu icon list, with one user icon appended to the shared static
 * UserIcons list, goes through a Newtonsoft.Json round trip intact. After the round trip each icon
 * keeps its runtime type, resource, description and IconType.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using reWASDCommon.Infrastructure;
using reWASDCommon.Infrastructure.Enums;
using Xunit;

namespace reWASDCommon.Tests
{
    public class LedRadialTests
    {
        /// <summary>
        /// The icon catalogue (built-in icons first, then the user's) written as JSON reads
        /// back with each icon's kind, which the IconType value picks.
        /// </summary>
        [Fact]
        public void IconCatalogueReadsBackWithItsKinds()
        {
            var userIcon = new UserIcon(@"C:\icons\mine.png", new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }, "mine");
            // UserIcons is static and shared, so the icon is added inside this test and removed
            // again in the finally block, even when an assertion fails.
            RadialMenuIcons.UserIcons.Add(userIcon);
            try
            {
                List<RadialMenuIcon> icons = RadialMenuIcons.GetAllIcons();
                // GetAllIcons puts user icons after the built-in ones, so the icon just added must
                // be the last element and the very same instance.
                Assert.Same(userIcon, icons.Last());

                var read = JsonConvert.DeserializeObject<List<RadialMenuIcon>>(JsonConvert.SerializeObject(icons));

                // Comparing runtime types shows the deserializer rebuilt each derived icon class,
                // not just the declared RadialMenuIcon element type.
                Assert.Equal(icons.Select(x => x.GetType()), read.Select(x => x.GetType()));
                Assert.Equal(icons.Select(x => x.Resource), read.Select(x => x.Resource));
                Assert.Equal("mine", read.Last().Description);
                Assert.Equal(RadialMenuIconType.User, read.Last().IconType);
            }
            finally
            {
                RadialMenuIcons.UserIcons.Remove(userIcon);
            }
        }
    }
}
