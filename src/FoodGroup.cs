/// <summary>
/// None comes first, so it is the default value, 0.
/// </summary>
public enum FoodGroup { None, Calcium, VitaminsFibres, Carbs, Protein, LowNutritionFoods, Trash }
