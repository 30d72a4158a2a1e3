[{"ID":1,"Nama":"Ocean","Path":"Music/","Price":0,"Speed":9},{"ID":2,"Nama":"Comet","Path":"Music/","Price":-1,"Speed":10},{"ID":3,"Nama":"Aurora","Path":"Music/","Price":40,"Speed":12}]
