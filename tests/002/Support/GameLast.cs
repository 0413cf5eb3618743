// Test support: the game's own tests (collection "Game") start the whole game in this process, and
// the lower library's tests set up its singletons themselves, so the lower library's tests run
// first, in a fixed order, and the game's after them.
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("GameLast", "tests002")]

public class GameLast : ITestCollectionOrderer
{
	public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
	{
		return collections.OrderBy(c => c.DisplayName == "Game" ? 1 : 0).ThenBy(c => c.DisplayName, System.StringComparer.Ordinal);
	}
}
