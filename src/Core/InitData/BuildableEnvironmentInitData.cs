/*
 * Serializable base data record for a buildable environment, holding its code name and its grid
 * footprint in x and y.
 */
using System;
using Core.Enums;

namespace Core.InitData {

    [Serializable]
    public class BuildableEnvironmentInitData
	{
		public string codeName;

		public int xGridSize;

		public int yGridSize;
	}
}
