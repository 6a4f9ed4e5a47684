/// <summary>
/// A Molecule subtype whose elementId marks the target for matching molecules.
/// </summary>
public class MoleculeDestination : Molecule
{
}
