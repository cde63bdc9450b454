REF_TECH: [ tech 45 ] : nm
GEOMETRY: [ 0 0 400 300 ] : um
FQ: [ (F1) 100 (F2) 50 ] : MHz
V_LEVEL: [ (V1) 0.9 (V2) 1.1 ] : V
TI_TIME: [ (F1,V1) 400 (F2,V1) 800 (F1,V2) 300 (F2,V2) 600 ] : us
SR_TIME: [ (V1) 10 (V2) 12 ] : us
P_CORE: [ (F1,V1) 120 (F2,V1) 60 (F1,V2) 180 (F2,V2) 90 ] : mW
SP_CORE: [ (V1) 5 (V2) 8 ] : mW
CORE_WRAPPER_PP: 2
FACTOR: [ (A) 1 (T) 1 (P) 1 (SP) 1 ]
