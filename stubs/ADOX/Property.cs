// Stand-in for ADOX.Property: one provider property's value.
namespace ADOX
{
	public class Property
	{
		public object Value { get; set; }
	}
}
