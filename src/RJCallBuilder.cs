/*
 * Call builder that adds nothing to ALSATOCallBuilder and passes its CheatInfo straight to the
 * base constructor.
 */
using ELRENOR;
using ALSATO;

public class RJCallBuilder : ALSATOCallBuilder {
    public RJCallBuilder (CheatInfo info) : base(info) {

    }
}
