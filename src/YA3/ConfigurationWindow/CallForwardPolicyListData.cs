/*
 * Wraps a Policy as a list-view row whose Label reads and writes the policy's Name directly.
 */
namespace SyriFen.YA3.ConfigurationWindow
{
    public class CallForwardPolicyListData : SyriFen.Controls.ListViewControl.BasicRowData
    {
        public Policy policy;
        public override string Label
        {
            get
            {
                return policy.Name;
            }
            set
            {
                policy.Name=value;
            }
        }
        public CallForwardPolicyListData(Policy policy)
        {
            this.policy=policy;
        }
    }
}
