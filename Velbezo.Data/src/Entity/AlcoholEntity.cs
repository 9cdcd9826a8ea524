/*
 * Maps one drink to a row of the Alcohols table through sqlite-net, keyed by Id, and carries its
 * category both as an id and as an enum value.
 */
using SQLite;
using Velbezo.Data.Enums;

namespace Velbezo.Data.Entity
{
	[Table("Alcohols")]
	public class AlcoholEntity
	{
		[PrimaryKey]
		public Guid Id { get; set; }

		public Guid AlcoholTypeId { get; set; }

		public string Name { get; set; } = null!;

		public string? Icon { get; set; }

		public double AlcoholContent { get; set; }

		public bool IsCustom { get; set; } = false;

		public AlcoholType AlcoholType { get; set; }

		public AlcoholEntity(Guid id, Guid alcoholTypeId, string name, double content, string icon, AlcoholType alcoholType, bool isCustom = false)
		{
			Id = id;
			AlcoholTypeId = alcoholTypeId;
			Name = name;
			AlcoholContent = content;
			Icon = icon;
			AlcoholType = alcoholType;
			IsCustom = isCustom;
		}

		/// <summary>
		/// Leaves Id and AlcoholTypeId as Guid.Empty and AlcoholContent at 0, so callers must set
		/// them before saving.
		/// </summary>
		public AlcoholEntity(string name, string? icon, AlcoholType alcoholType)
		{
			Name = name;
			Icon = icon;
			AlcoholType = alcoholType;
		}

		public AlcoholEntity()
		{
		}
	}
}
