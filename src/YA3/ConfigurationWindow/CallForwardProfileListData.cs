/*
 * Wraps a ForwardProfile as a list-view row whose Label reads and writes the profile's Name;
 * ActiveProfile is a flag kept on the row, not on the profile.
 */
namespace SyriFen.YA3.ConfigurationWindow
{
    public class CallForwardProfileListData : SyriFen.Controls.ListViewControl.BasicRowData
    {
        public ForwardProfile profile;
        public bool ActiveProfile;
        public override string Label
        {
            get
            {
                return profile.Name;
            }
            set
            {
                profile.Name=value;
            }
        }
        public CallForwardProfileListData(ForwardProfile profile)
        {
            this.profile = profile;
        }

    }
}
