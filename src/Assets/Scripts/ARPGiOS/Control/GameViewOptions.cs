/*
 * Carries a view name, a custom mode number and an optional object to a game view; optionsWithName
 * returns one with mode 0 and no object.
 */
using System.Runtime;
using ExtensionMethods;

	public class GameViewOptions
	{
		public string name;
		public int customMode;
        public object objectVar;
		
		public GameViewOptions()
		{
		}
	
		public static GameViewOptions optionsWithName(string _name)
		{
			GameViewOptions options = new GameViewOptions();
			options.name = _name;
            options.objectVar = null;
			options.customMode = 0;
			return options;
		}

		public void release() { }
		
		private void dealloc()
		{
			name.release();
		}
	}
