/*
 * List helpers: pick the item paired with the smallest value in a parallel list of distances, and
 * copy a list into a new ObservableCollection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TimberFrame.Framework.BaseExtensions
{
    public static class ExtendList
    {
            public static T GetClosestItemFromList<T>(List<T> zFaces,List<double> distances)
			{
				// The lists are matched by index, so distances[i] must belong to zFaces[i];
				// IndexOf finds the first minimum, so ties go to the earlier item.
				var minimumDistance = distances.Min();

				var faceIndex = distances.IndexOf(minimumDistance);

				var zFace = zFaces[faceIndex];

				return zFace;
        
			}

		public static ObservableCollection<T> ToObservableCollection<T>(this List<T> input)
		{
			ObservableCollection<T> observableCollection = new ObservableCollection<T>();
			foreach(T value in input)
			{
				observableCollection.Add(value);
			}
			return observableCollection;
		}
	}
}
