using System.Collections.Generic;
using Castle.Core;
using Castle.MicroKernel;
using Castle.MicroKernel.Facilities;

namespace Maperitive.Infrastructure
{
	/// <summary>
	/// Castle facility that counts components being created and destroyed.
	/// </summary>
	public class ComponentCountingFacility : AbstractFacility
	{
		private Dictionary<string, int> createdComponents = new Dictionary<string, int>();
		private Dictionary<string, int> destroyedComponents = new Dictionary<string, int>();

		/// <summary>
		/// Lists all components that are still active.
		/// </summary>
		/// <returns>List of active components and their amounts.</returns>
		public IList<KeyValuePair<string,int>> ListActiveComponents()
		{
			// Merge the two dictionaries
			Dictionary<string, int> mergedDictionary = new Dictionary<string, int>();
			foreach (KeyValuePair<string, int> pair in createdComponents)
			{
				mergedDictionary.Add(pair.Key, pair.Value);
			}
			foreach (KeyValuePair<string, int> pair in destroyedComponents)
			{
				// Relies on every destroyed type also having a created entry. Example: 3 created
				// and 1 destroyed leaves 2; 3 and 3 removes the entry.
				mergedDictionary[pair.Key] = mergedDictionary[pair.Key] - pair.Value;
				if (mergedDictionary[pair.Key] == 0)
				{
					mergedDictionary.Remove(pair.Key);
				}
			}

			return CreateSortedListFrom(mergedDictionary);
		}

		/// <summary>
		/// Lists all created components.
		/// </summary>
		/// <returns>List of created components and their amounts.</returns>
		public IList<KeyValuePair<string, int>> ListCreatedComponents()
		{
			return CreateSortedListFrom(createdComponents);	
		}

		/// <summary>
		/// Lists all destroyed components.
		/// </summary>
		/// <returns>List of destroyed components and their amounts.</returns>
		public IList<KeyValuePair<string, int>> ListDestroyedComponents()
		{
			return CreateSortedListFrom(destroyedComponents);	
		}

		protected override void Init()
		{
			// Only components created or destroyed after this subscription are counted.
			Kernel.ComponentCreated += ComponentCreated;
			Kernel.ComponentDestroyed += ComponentDestroyed;
		}

		private void ComponentCreated(ComponentModel model, object instance)
		{
			// Counts are keyed by implementation type name, so components sharing an
			// implementation type share one counter.
			string componentName = model.Implementation.FullName;
			if (!createdComponents.ContainsKey(componentName))
			{
				createdComponents.Add(componentName, 0);
			}
			createdComponents[componentName] = createdComponents[componentName] + 1;
		}

		private void ComponentDestroyed(ComponentModel model, object instance)
		{
			string componentName = model.Implementation.FullName;
			if (!destroyedComponents.ContainsKey(componentName))
			{
				destroyedComponents.Add(componentName, 0);
			}
			destroyedComponents[componentName] = destroyedComponents[componentName] + 1;
		}

		private static IList<KeyValuePair<string, int>> CreateSortedListFrom(Dictionary<string, int> dictionary)
		{
			// A copy is sorted, so callers get a snapshot and the counters stay untouched.
			List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
			foreach (KeyValuePair<string, int> pair in dictionary)
			{
				list.Add(pair);
			}
			SortByTypeName(list);
			return list;
		}

		private static void SortByTypeName(List<KeyValuePair<string, int>> list)
		{
			// Ordinal and case-insensitive, so names that differ only in case may come out in
			// either order.
			list.Sort((a, b) => string.Compare(a.Key, b.Key, System.StringComparison.OrdinalIgnoreCase));
		}
	}
}
