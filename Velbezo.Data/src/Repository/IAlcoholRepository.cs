/*
 * Contract for looking up and changing drinks; AlcoholRepository implements it with sqlite, where
 * a true result means one row changed.
 */
using Velbezo.Data.Entity;

namespace Velbezo.Data.Repository
{
	public interface IAlcoholRepository
	{
		Task<AlcoholEntity> Get(Guid id);

		Task<List<AlcoholEntity>> GetAll(bool onlyCustomAlcohols = false);

		Task<bool> Add(AlcoholEntity alcohol);

		Task<bool> Update(AlcoholEntity alcohol);

		Task<bool> Delete(Guid id);
	}
}
