namespace general
{
	public static class GlobalMembersDebugMenuUtils
	{
		public static string CombineDebugMenuItemNames(string base_, string value)
		{
			string temp = "";
			if(base_.Length > 0 && base_[base_.Length - 1] != '/')
			{
				temp = base_ + "/" + value;
			}
			else
			{
				temp = base_ + value;
			}

			return temp;
		}
	}
}
