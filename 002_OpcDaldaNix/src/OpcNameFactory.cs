// OpcNameFactory is one more name of the hidden string-id lookup; it points at the fullest one.
global using OpcNameFactory = ResourceStringCache;
