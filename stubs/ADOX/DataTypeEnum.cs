// Stand-in for ADOX.DataTypeEnum: the ADO type codes of the column types Jet reports.
namespace ADOX
{
	public enum DataTypeEnum
	{
		adInteger = 3,
		adDate = 7,
		adBoolean = 11,
		adNumeric = 131,
		adVarChar = 200,
		adLongVarChar = 201,
		adVarWChar = 202,
		adLongVarWChar = 203
	}
}
