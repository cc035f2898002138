// Named by New_GameManager's `using static CarDetails;`; no member of it is used.
public static class CarDetails
{
}
