namespace cynovik {
    // Base class for all singelton services that need to be shut down on the game exit.
    public abstract class SystemShutdownItem {

        public abstract void Shutdown();

        /// <summary>
        /// Every instance registers itself here, so the shutdown list keeps it referenced until
        /// System_.Shutdown clears the list.
        /// </summary>
        public SystemShutdownItem() {
            // NOTE! we are adding the items at the begining of the list to have them shutdown in reverse initialization order.
            // This is important, for example several extensions use symbols and/or IFFSchemas in their Init().NET managed objects should be considered garbage collected after explicit shutdown.
            System_.GetShutdownList().Insert(0, this);
        }
    }
}
