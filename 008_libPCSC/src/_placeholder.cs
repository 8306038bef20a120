namespace libPCSC { }
