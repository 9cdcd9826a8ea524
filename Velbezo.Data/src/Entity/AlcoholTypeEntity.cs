/*
 * Maps a drink category to the AlcoholTypes table, and ToString returns Name so the entity can be
 * shown as text.
 */
using SQLite;
using Velbezo.Data.Enums;

namespace Velbezo.Data.Entity
{
	[Table("AlcoholTypes")]
	public class AlcoholTypeEntity
	{
		[PrimaryKey]
		public Guid Id { get; set; }

		public string Name { get; set; } = null!;

		public string? Icon { get; set; }

		public AlcoholType AlcoholType { get; set; }

		/// <summary>
		/// Not a column, so loading rows from the table leaves this null.
		/// </summary>
		[Ignore]
		public List<AlcoholEntity> Alcohols { get; set; } = null!;

		public AlcoholTypeEntity()
		{
		}

		public override string? ToString()
		{
			return Name;
		}
	}
}
