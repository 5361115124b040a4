/*
 * Checks that NamesOf gives each setting once, whether keys repeat or are unknown.
 */
using System.Linq;
using Xunit;

namespace ClockWPF.Tests
{
	public class SettingsGroupTests
	{
		[Fact]
		public void NamesOfGivesTheSettingsOfTheCheckedGroupsOnce()
		{
			var all = SettingsGroup.NamesOf(SettingsGroup.Groups.Select(x => x.Key));
			Assert.Equal(all.Distinct().Count(), all.Length);
			// Groups at even indexes: 0, 2, 4 and so on.
			var chosen = SettingsGroup.Groups.Where((x, i) => i % 2 == 0).ToArray();
			// a key given twice, and one that no group has
			var names = SettingsGroup.NamesOf(chosen.Select(x => x.Key).Concat(new[] { chosen[0].Key, "NoSuchGroup" }));
			// Both are sorted, because the order of names is not part of the check.
			Assert.Equal(chosen.SelectMany(x => x.Names).OrderBy(x => x), names.OrderBy(x => x));
		}
	}
}
