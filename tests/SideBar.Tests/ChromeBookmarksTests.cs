/*
 * Checks that DataContractJsonSerializer fills the Chrome bookmark classes from a Bookmarks file:
 * a url at the top of the bookmark bar, a url two folders deep, the other root and an empty synced
 * root.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using SideBar_v2._0.Bookmark_Classes;
using Xunit;

namespace SideBar.Tests
{
    public class ChromeBookmarksTests
    {
        [Fact]
        public void NestedFoldersReadWithTheirUrls()
        {
            // checksum, version and meta_info have no matching property; the serializer skips
            // unknown members, so the test also shows they do not stop the read.
            string json = @"{ ""checksum"": ""0f"", ""version"": 1, ""roots"": {
                ""bookmark_bar"": { ""type"": ""folder"", ""name"": ""Bookmarks bar"", ""children"": [
                    { ""type"": ""url"", ""name"": ""News"", ""url"": ""https://news.example/"", ""meta_info"": { ""stars.id"": ""1"" } },
                    { ""type"": ""folder"", ""name"": ""Work"", ""children"": [
                        { ""type"": ""folder"", ""name"": ""Deep"", ""children"": [ { ""type"": ""url"", ""name"": ""Wiki"", ""url"": ""https://wiki.example/"" } ] } ] } ] },
                ""other"": { ""type"": ""folder"", ""name"": ""Other"", ""children"": [ { ""type"": ""url"", ""name"": ""Shop"", ""url"": ""https://shop.example/"" } ] },
                ""synced"": { ""type"": ""folder"", ""name"": ""Mobile"", ""children"": [] } } }";

            var root = (RootObject)new DataContractJsonSerializer(typeof(RootObject)).ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(json)));

            Assert.Equal("https://news.example/", root.roots.bookmark_bar.children[0].url);
            // children[1] is the Work folder; Single both takes its only child, Deep, and fails if
            // there is not exactly one.
            Child deep = root.roots.bookmark_bar.children[1].children.Single();
            Assert.Equal("folder", deep.type);
            Assert.Equal("Wiki", deep.children.Single().name);
            Assert.Equal("https://wiki.example/", deep.children.Single().url);
            Assert.Equal("https://shop.example/", root.roots.other.children.Single().url);
            // An empty JSON array reads as an empty list, not as null.
            Assert.Empty(root.roots.synced.children);
        }
    }
}
